/*
 * Maps ATScheduledTask, one step of an AtscheduledItem. A step is a command or executable of a
 * given task type, with optional action types to apply on success and on failure, and a SortOrder
 * that places it among its schedule's tasks.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATScheduledTask")]
public partial class AtscheduledTask
{
    [Key]
    public int TaskId { get; set; }

    public int ScheduleId { get; set; }

    [StringLength(255)]
    public string TaskName { get; set; } = null!;

    public int TaskTypeId { get; set; }

    /// <summary>
    /// CommandText has no StringLength, so the model puts no length limit on it.
    /// </summary>
    public string CommandText { get; set; } = null!;

    [StringLength(1024)]
    public string? ExecutablePath { get; set; }

    public int? OnSuccessActionId { get; set; }

    public int? OnFailureActionId { get; set; }

    public bool Enabled { get; set; }

    public int SortOrder { get; set; }

    /// <summary>
    /// Both action links target AttaskActionType, so the distinct InverseProperty names let EF Core
    /// keep the success and failure relationships apart. A null id means no action is set for that
    /// outcome.
    /// </summary>
    [ForeignKey("OnFailureActionId")]
    [InverseProperty("AtscheduledTaskOnFailureActions")]
    public virtual AttaskActionType? OnFailureAction { get; set; }

    [ForeignKey("OnSuccessActionId")]
    [InverseProperty("AtscheduledTaskOnSuccessActions")]
    public virtual AttaskActionType? OnSuccessAction { get; set; }

    [ForeignKey("ScheduleId")]
    [InverseProperty("AtscheduledTasks")]
    public virtual AtscheduledItem Schedule { get; set; } = null!;

    [ForeignKey("TaskTypeId")]
    [InverseProperty("AtscheduledTasks")]
    public virtual AttaskType TaskType { get; set; } = null!;
}
