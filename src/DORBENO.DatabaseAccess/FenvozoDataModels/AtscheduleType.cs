/*
 * A lookup entity for schedule type names, keyed by ScheduleTypeId. It is linked through
 * InverseProperty to the ScheduleType navigation on AtscheduledItem.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATScheduleType")]
public class AtscheduleType
{
    [Key]
    public int ScheduleTypeId { get; set; }

    [StringLength(50)]
    public string ScheduleTypeName { get; set; }

    /// <summary>
    /// The collection starts empty rather than null, so code can add to it on a freshly created
    /// type.
    /// </summary>
    [InverseProperty("ScheduleType")]
    public virtual ICollection<AtscheduledItem> AtscheduledItems { get; set; } = new List<AtscheduledItem>();
}
