/*
 * Declares queries listing processes and finding one by name and optional version.
 */
using DORBENO.Core.DTO;

namespace DORBENO.DatabaseAccess.Interfaces.Importer;

public interface IProcessRepository
{
    Task<List<ProcessDto>> GetProcessesAsync();
    
    Task<ProcessDto?> GetProcessByNameAndVersionAsync(string processName, int? version = null);
}
