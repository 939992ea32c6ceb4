using DORBENO.Core.Enums;

namespace DORBENO.Server;

/// <summary>
/// Stored values of the event type and server request columns, as the processors write them.
/// </summary>
public static class StoreTypes
{
    /// <summary>
    /// Values are cast from the Core enums, so they follow those enums if they change.
    /// </summary>
    public enum eventTypeId
    {
        DecisionEvent = (int)ATEventType.Decision
    }

    public enum serverRequestTypes
    {
        ServerRequestDecisionComplete = (int)ServerRequest.ForwardExistingWorkItem
    }
}
