/*
 * Process lookup contract: valid processes grouped under string keys, or one ProcessDto by name
 * and optional version, with a nullable result.
 */
using DORBENO.Core.DTO;

namespace DORBENO.Importer.Abstractions.Services;

public interface IProcessService
{
    Task<Dictionary<string, List<ProcessDto>>> GetValidProcessesAsync();
    Task<ProcessDto?> GetProcessByNameAndVersionAsync(string processName, int? version = null);

}
