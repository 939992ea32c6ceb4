/*
 * Immutable request to register a server by host name. It carries the log level, log file, limit
 * and interval, all fixed at construction.
 */
namespace DORBENO.Core.DTO.IAdmin.Servers;

public class CreateServerRequestDTO
{
    public CreateServerRequestDTO(string hostName, int logLevel, string logFile, int limit, int interval)
    {
        HostName = hostName;
        LogLevel = logLevel;
        LogFile = logFile;
        Limit = limit;
        Interval = interval;
    }

    public string HostName { get; private set; }
    public int LogLevel { get; private set; }
    public string LogFile { get; private set; }
    public int Limit { get; private set; }
    public int Interval { get; private set; }
}
