/*
 * Defines two enums used together to describe a trigger: the action it performs and the work item
 * hook that fires it.
 */
using System.ComponentModel;

namespace DORBENO.Core.Enums;

/// <summary>
/// Actions are numbered from 1. The SQL action puts the query result into a folder field.
/// </summary>
public enum ATTriggerAction
{
    [Description("Send Email")]
    SendEmail = 1,
    [Description("Send To Event")]
    SendToEvent = 2,
    [Description("Send To Process")]
    SendToProcess = 3,
    [Description("Run SQL with query result in a Folder Field")]
    RunSqlQueryWithResultInFolderField = 4,
    [Description("Run Custom Script")]
    RunCustomScript = 5,
}

/// <summary>
/// Hooks follow the work item's life: arrival, open, forward, close and expiry, plus errors.
/// Numbering starts at 1.
/// </summary>
public enum ATTriggerHook
{
    [Description("On Arrival")]
    OnArrival = 1,
    [Description("On Error")]
    OnError = 2,
    [Description("On Open Work Item")]
    OnOpenWorkItem = 3,
    [Description("On Forward Work Item")]
    OnForwardWorkItem = 4,
    [Description("On Close Work Item")]
    OnCloseWorkItem = 5,
    [Description("On Expire Work Item")]
    OnExpireWorkItem = 6,
}
