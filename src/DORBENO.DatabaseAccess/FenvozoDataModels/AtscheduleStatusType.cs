/*
 * A lookup entity for schedule status names, keyed by StatusId. It is paired with the Status
 * navigation on AtscheduledItem, so it can reach every scheduled item that uses the status.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATScheduleStatusType")]
public class AtscheduleStatusType
{
    [Key]
    public int StatusId { get; set; }

    [StringLength(50)]
    public string StatusName { get; set; }

    /// <summary>
    /// The collection starts empty, so code can add items to a new status without checking for null
    /// first.
    /// </summary>
    [InverseProperty("Status")]
    public virtual ICollection<AtscheduledItem> AtscheduledItems { get; set; } = new List<AtscheduledItem>();
}
