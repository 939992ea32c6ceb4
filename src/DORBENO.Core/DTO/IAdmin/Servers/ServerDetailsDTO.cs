/*
 * Read-only description of a server that can also carry lists of schedule details and event
 * definitions. Schedules and Events default to null when the caller leaves them out, so consumers
 * must tell a missing list from an empty one.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;

namespace DORBENO.Core.DTO.IAdmin.Servers;

public class ServerDetailsDTO
{
    public ServerDetailsDTO(string hostName, int logLevel, string? logFile, int limit, int interval, string? status, bool runExpired, List<ScheduleDetailsDTO>? schedules = null, List<EventDefinitionDTO>? events = null)
    {
        HostName = hostName;
        LogLevel = logLevel;
        LogFile = logFile;
        Limit = limit;
        Interval = interval;
        Status = status;
        RunExpired = runExpired;
        Schedules = schedules;
        Events = events;
    }

    public string HostName { get; private set; }
    /// <summary>
    /// The type is nullable, but the constructor always assigns a non-null int here. The same holds
    /// for Limit, Interval and RunExpired.
    /// </summary>
    public int? LogLevel { get; private set; }
    public string? LogFile { get; private set; }
    public int? Limit { get; private set; }
    public int? Interval { get; private set; }
    public string? Status { get; private set; }
    public bool? RunExpired { get; private set; }
    public List<ScheduleDetailsDTO>? Schedules { get; private set; }
    public List<EventDefinitionDTO>? Events { get; private set; }
}
