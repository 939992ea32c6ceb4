/*
 * Describes a field that search results display for a search registration. Rows are read-only to
 * EF Core because the entity has no key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATSearchDisplayField")]
public class AtsearchDisplayField
{
    public Guid ObjectGuid { get; set; }

    public Guid SearchRegistrationGuid { get; set; }

    [StringLength(50)]
    public string FieldName { get; set; }

    [StringLength(50)]
    public string FieldType { get; set; }

    public int Attribute { get; set; }

    public int? IsLinkField { get; set; }

    /// <summary>
    /// SearchRegistrationGuid is a non-nullable Guid, so every row must reference an existing
    /// registration.
    /// </summary>
    [ForeignKey("SearchRegistrationGuid")]
    public virtual AtsearchRegistration SearchRegistration { get; set; }
}
