/*
 * Keyless rows naming an application, its tracking table and a link with its link type, identified
 * by a Guid column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The GUID index is not unique, and the entity has no key, so EF Core neither tracks these rows
/// nor stops duplicate Guids.
/// </summary>
[Keyless]
[Table("ATSystem")]
[Index("Guid", Name = "GUID")]
public class Atsystem
{
    public Guid Guid { get; set; }

    [StringLength(255)]
    public string ApplicationName { get; set; }

    [StringLength(255)]
    public string TrackingTableName { get; set; }

    [StringLength(255)]
    public string Link { get; set; }

    [StringLength(255)]
    public string LinkType { get; set; }
}
