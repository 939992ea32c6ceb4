/*
 * Maps the POSTXML table as a keyless entity, so its rows can be queried but not saved through EF
 * Core. DocUploadId is non-nullable but is not treated as a key, so the model does not prevent
 * duplicates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("POSTXML")]
[Keyless]
public class Postxml
{
    public int DocUploadId { get; set; }

    public int? RegId { get; set; }

    public int? DisasterNo { get; set; }

    public int? DocumentId { get; set; }

    public int? WorkItemId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? DocUploadDate { get; set; }

    /// <summary>
    /// The status code and the queue name are strings of up to 100 characters, not foreign keys.
    /// </summary>
    [StringLength(100)]
    public string? DocUploadStatusCd { get; set; }

    [StringLength(100)]
    public string? WorkItemQueue { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? WorkItemDate { get; set; }
}
