/*
 * Says whether a schedule runs once or recurs.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums.IAdmin;

public enum Schedule
{
    [Description("OneTime")]
    OneTime = 1,
    [Description("Recurring")]
    Recurring = 2
}
