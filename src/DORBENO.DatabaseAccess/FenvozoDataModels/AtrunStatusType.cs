/*
 * Maps ATRunStatusType, the lookup of run status ids and names referenced by
 * AtscheduledItem.LastRunStatusId. That id is nullable, so an item may point at no status here.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATRunStatusType")]
public partial class AtrunStatusType
{
    [Key]
    public int StatusId { get; set; }

    [StringLength(50)]
    public string StatusName { get; set; } = null!;

    [InverseProperty("LastRunStatus")]
    public virtual ICollection<AtscheduledItem> AtscheduledItems { get; set; } = new List<AtscheduledItem>();
}
