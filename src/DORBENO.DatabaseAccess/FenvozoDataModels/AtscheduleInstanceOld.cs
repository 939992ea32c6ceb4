/*
 * Maps the ATScheduleInstance-old table, a name that needs the explicit Table attribute because of
 * its hyphen. Having no key, EF Core can read its rows but cannot track, insert, update or delete
 * them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATScheduleInstance-old")]
public class AtscheduleInstanceOld
{
    [StringLength(50)]
    public string ServerInstance { get; set; }

    public int? RunScheduledTasks { get; set; }
}
