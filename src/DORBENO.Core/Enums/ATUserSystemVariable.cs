/*
 * Names the user-valued system variables of a work item, each with display text.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATUserSystemVariable
{
    /// <summary>
    /// Lowercased, the member names creator, lastaction, lockedby and sourceuser are among the
    /// names in the PDVariables sets.
    /// </summary>
    [Description("Creator")]
    creator = 1,
    [Description("Last Action User")]
    lastAction = 2,
    [Description("Locked By")]
    lockedBy = 3,
    [Description("Source User")]
    sourceUser = 4
}
