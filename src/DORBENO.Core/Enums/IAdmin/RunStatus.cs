/*
 * Gives the outcome of a single run: success, failure or skipped.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums.IAdmin;

public enum RunStatus
{
    [Description("Success")]
    Success = 1,
    [Description("Failed")]
    Failed = 2,
    [Description("Skipped")]
    Skipped = 3,
}
