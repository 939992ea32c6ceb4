/*
 * Maps a keyless table pairing a user object ID with a report object ID. Its rows can be read
 * through EF Core but are not tracked or saved.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATUserReport")]
public partial class AtuserReport
{
    [Column("UserObjectID")]
    public Guid UserObjectId { get; set; }

    [Column("ReportObjectID")]
    public Guid ReportObjectId { get; set; }
}
