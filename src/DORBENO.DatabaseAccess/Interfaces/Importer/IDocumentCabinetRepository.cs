/*
 * Declares one asynchronous query returning cabinet data as string-to-integer mappings.
 */
namespace DORBENO.DatabaseAccess.Interfaces.Importer;

public interface IDocumentCabinetRepository
{
    Task<Dictionary<string, int>> GetCabinetDataAsync();
}
