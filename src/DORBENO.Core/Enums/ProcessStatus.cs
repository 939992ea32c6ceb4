namespace DORBENO.Core.Enums;

/// <summary>
/// ATProcessDefinition.Status of a process version (the process agent starts work items on Status 1).
/// </summary>
public enum ProcessStatus
{
    Active = 1
}
