/*
 * Declares one query fetching a process's import rule, or null.
 */
using DORBENO.Importer.Abstractions.DTO;

namespace DORBENO.DatabaseAccess.Interfaces.Importer;

public interface IProcessImportRuleRepository
{
    Task<ProcessImportRuleDto?> GetProcessImportRuleAsync(int processId);
}
