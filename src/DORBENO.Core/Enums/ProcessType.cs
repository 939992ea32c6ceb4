namespace DORBENO.Core.Enums;

/// <summary>
/// ATProcessDefinition.ProcessType of a process.
/// </summary>
public enum ProcessType
{
    Typical = 0
}
