/*
 * Maps a flat tracking-record table with no navigations or foreign keys. Unlike AttrackingRecord
 * it stores ProcessId, EventId and a Queue name, and keeps LastAction as text of at most 32
 * characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTrackingRecordArc")]
public partial class AttrackingRecordArc
{
    /// <summary>
    /// Named TrackingRecordId here rather than Id.
    /// </summary>
    [Key]
    public int TrackingRecordId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime TrackingDate { get; set; }

    public int WorkItemId { get; set; }

    public int ProcessId { get; set; }

    public int EventId { get; set; }

    [StringLength(32)]
    public string Queue { get; set; } = null!;

    [StringLength(255)]
    public string UserName { get; set; } = null!;

    [StringLength(32)]
    public string? LastAction { get; set; }

    public string? Message { get; set; }

    public Guid? SystemGuid { get; set; }
}
