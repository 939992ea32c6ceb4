/*
 * A lookup of task type names and descriptions, referenced by the TaskType navigation of
 * AtscheduledTask.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTaskType")]
public class AttaskType
{
    [Key]
    public int TaskTypeId { get; set; }

    [StringLength(50)]
    public string TaskTypeName { get; set; }

    [StringLength(255)]
    public string Description { get; set; }

    /// <summary>
    /// The collection starts as an empty list so new types can collect tasks without a null check.
    /// </summary>
    [InverseProperty("TaskType")]
    public virtual ICollection<AtscheduledTask> AtscheduledTasks { get; set; } = new List<AtscheduledTask>();
}
