/*
 * Defines the tasks belonging to an event definition, each with a name, a required value and a
 * position. Task instances per work item hang off it through AttaskInstances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The two unique indexes scope names and positions to one event. For example, event 7 may hold
/// tasks with TaskIndex 1 and 2, but two tasks with index 1 or the same TaskName fail on insert.
/// </summary>
[Table("ATTaskDefinition")]
[Index("EventId", "TaskName", Name = "IX_ATTaskDefinition", IsUnique = true)]
[Index("EventId", "TaskIndex", Name = "IX_ATTaskDefinition_1", IsUnique = true)]
public class AttaskDefinition
{
    [Key]
    [Column("TaskID")]
    public int TaskId { get; set; }

    /// <summary>
    /// This is a non-nullable foreign key, so every task must belong to an existing event
    /// definition.
    /// </summary>
    [Column("EventID")]
    public int EventId { get; set; }

    [StringLength(255)]
    public string TaskName { get; set; }

    public int Required { get; set; }

    public int TaskIndex { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("AttaskDefinitions")]
    public virtual AteventDefinition Event { get; set; }

    [InverseProperty("Task")]
    public virtual ICollection<AttaskInstance> AttaskInstances { get; set; } = new List<AttaskInstance>();
}
