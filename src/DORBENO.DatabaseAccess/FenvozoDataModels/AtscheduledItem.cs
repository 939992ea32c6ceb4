/*
 * Maps ATScheduledItem, a schedule entry bound to one server. It has a recurrence expression and a
 * start/expire window, and owns the AtscheduledTask rows that reference it. Its state comes from
 * two lookups: a required StatusId into AtscheduleStatusType and an optional LastRunStatusId into
 * AtrunStatusType. The unique index on Name means each schedule name is used once across all
 * servers, not once per server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATScheduledItem")]
[Index("Name", Name = "UQ_ATScheduledItem_Name", IsUnique = true)]
public partial class AtscheduledItem
{
    [Key]
    public int ScheduleId { get; set; }

    /// <summary>
    /// This is a foreign key by host string, so it must match the Atserver row it refers to.
    /// </summary>
    [StringLength(255)]
    public string ServerHost { get; set; } = null!;

    [StringLength(255)]
    public string Name { get; set; } = null!;

    [StringLength(255)]
    public string? Description { get; set; }

    public bool Enabled { get; set; }

    public bool WaitForCompletion { get; set; }

    public int? Priority { get; set; }

    public int ScheduleTypeId { get; set; }

    [StringLength(255)]
    public string? RecurrenceExpression { get; set; }

    /// <summary>
    /// StartTime, ExpireTime, LastRun, CreatedAt and UpdatedAt have no TypeName, so they take the
    /// provider's default date-time type rather than the datetime type used elsewhere in these
    /// models.
    /// </summary>
    public DateTime? StartTime { get; set; }

    public DateTime? ExpireTime { get; set; }

    public int StatusId { get; set; }

    public int? LastRunStatusId { get; set; }

    public DateTime? LastRun { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Tasks reference this row through ScheduleId, and their own SortOrder places them within the
    /// schedule.
    /// </summary>
    [InverseProperty("Schedule")]
    public virtual ICollection<AtscheduledTask> AtscheduledTasks { get; set; } = new List<AtscheduledTask>();

    [ForeignKey("LastRunStatusId")]
    [InverseProperty("AtscheduledItems")]
    public virtual AtrunStatusType? LastRunStatus { get; set; }

    [ForeignKey("ScheduleTypeId")]
    [InverseProperty("AtscheduledItems")]
    public virtual AtscheduleType ScheduleType { get; set; } = null!;

    [ForeignKey("ServerHost")]
    [InverseProperty("AtscheduledItems")]
    public virtual Atserver Server { get; set; } = null!;

    [ForeignKey("StatusId")]
    [InverseProperty("AtscheduledItems")]
    public virtual AtscheduleStatusType Status { get; set; } = null!;
}
