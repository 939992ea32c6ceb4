/*
 * Cabinet lookup contract: a string-to-int map of cabinet data, or one id looked up by name.
 */
namespace DORBENO.Importer.Abstractions.Services;

public interface IDocumentCabinetService
{
    Task<Dictionary<string, int>> GetCabinetDataAsync();

    Task<int> GetCabinetIdByNameAsync(string cabinetName);

}
