/*
 * Read-only snapshot of one event definition in a process. The single constructor takes every
 * value, and the private setters stop any outside code from changing it later. Script and ExScript
 * hold raw bytes, and the class stores them as given without reading them.
 */
namespace DORBENO.Core.DTO;

public class EventDefinitionDTO
{
    /// <summary>
    /// Each argument maps to the property of the same meaning. Nullable ints such as positionX,
    /// joinEventId or nextEventId pass null through unchanged.
    /// </summary>
    public EventDefinitionDTO(int eventId, int processId, string eventName,
        int? positionX, int? positionY, int eventTypeId, string server,
        int? expirationInterval, int? joinEventId, int processAtServer,
        byte[] script, int? scriptLanguage, byte[] exScript, string expirationInstance,
        int? nextEventId, string action)
    {
        EventId = eventId;
        ProcessId = processId;
        EventName = eventName;
        PositionX = positionX;
        PositionY = positionY;
        EventTypeId = eventTypeId;
        Server = server;
        this.expirationInterval = expirationInterval;
        JoinEventId = joinEventId;
        ProcessAtServer = processAtServer;
        // Arrays are reference types, so only the reference is stored. Later changes to the
        // caller's array show through Script and ExScript.
        Script = script;
        ScriptLanguage = scriptLanguage;
        ExScript = exScript;
        ExpirationInstance = expirationInstance;
        NextEventId = nextEventId;
        Action = action;
    }

    public int EventId { get; private set; }
    public int ProcessId { get; private set; }
    public string EventName { get; private set; }
    public int? PositionX { get; private set; }
    public int? PositionY { get; private set; }
    /// <summary>
    /// The type is nullable, but the constructor always assigns it from a non-null int.
    /// </summary>
    public int? EventTypeId { get; private set; }
    public string Server { get; private set; }
    public int? expirationInterval { get; private set; }
    public int? JoinEventId { get; private set; }
    public int ProcessAtServer { get; private set; }
    public byte[] Script { get; private set; }
    public int? ScriptLanguage { get; private set; }
    public byte[] ExScript { get; private set; }
    public string ExpirationInstance { get; private set; }
    public int? NextEventId { get; private set; }
    public string Action { get; private set; }
}
