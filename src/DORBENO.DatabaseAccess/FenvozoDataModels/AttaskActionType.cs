/*
 * A lookup of action names and descriptions. An AtscheduledTask references it twice, once for
 * success and once for failure.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTaskActionType")]
public class AttaskActionType
{
    [Key]
    public int ActionId { get; set; }

    [StringLength(50)]
    public string ActionName { get; set; }

    [StringLength(255)]
    public string Description { get; set; }

    /// <summary>
    /// Because AtscheduledTask points at this type through two navigations, each collection names
    /// its inverse. Without that, EF Core could not tell which foreign key fills which list.
    /// </summary>
    [InverseProperty("OnFailureAction")]
    public virtual ICollection<AtscheduledTask> AtscheduledTaskOnFailureActions { get; set; } = new List<AtscheduledTask>();

    [InverseProperty("OnSuccessAction")]
    public virtual ICollection<AtscheduledTask> AtscheduledTaskOnSuccessActions { get; set; } = new List<AtscheduledTask>();
}
