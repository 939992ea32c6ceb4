/*
 * Says how a value is assigned: from a folder field, a system variable or a given name.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

public enum ATAssignmentType
{
    /// <summary>
    /// Zero is the default for an unset field, so it means no choice was made.
    /// </summary>
    [Description("None selected")]
    NoneSelected = 0,
    [Description("Folder Field")]
    FolderField = 1,
    [Description("System Variable")]
    SystemVariable = 2,
    [Description("Assigned Name")]
    AssignedName = 3
}
