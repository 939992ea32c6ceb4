/*
 * Immutable request holding server settings without a host name, so this object alone does not say
 * which server to update.
 */
namespace DORBENO.Core.DTO.IAdmin.Servers;

public class UpdateServerRequestDTO
{
    public UpdateServerRequestDTO(int logLevel, string logFile, int limit, int interval)
    {
        LogLevel = logLevel;
        LogFile = logFile;
        Limit = limit;
        Interval = interval;
    }

    public int LogLevel { get; private set; }
    public string LogFile { get; private set; }
    public int Limit { get; private set; }
    public int Interval { get; private set; }
}
