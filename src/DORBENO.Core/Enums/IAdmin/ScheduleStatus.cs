/*
 * Gives a schedule's state from pending through running to completed or failed.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums.IAdmin;

public enum ScheduleStatus
{
    [Description("Pending")]
    Pending = 1,
    [Description("Running")]
    Running = 2,
    [Description("Completed")]
    Completed = 3,
    [Description("Failed")]
    Failed = 4,
}
