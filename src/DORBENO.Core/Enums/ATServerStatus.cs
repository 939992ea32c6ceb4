/*
 * Gives a server's state as running or stopped.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATServerStatus
{
    /// <summary>
    /// Running is 0, so an unset status reads as running.
    /// </summary>
    [Description("Server is running")]
    Running = 0,
    [Description("Server is stopped")]
    Stopped = 1,
}
