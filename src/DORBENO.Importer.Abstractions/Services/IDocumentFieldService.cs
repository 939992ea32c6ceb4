/*
 * Returns document field definitions grouped in lists under integer keys.
 */
using DORBENO.Importer.Abstractions.DTO;

namespace DORBENO.Importer.Abstractions.Services;

public interface IDocumentFieldService
{
    Task<Dictionary<int, List<DocumentFieldDto>>>  GetValidDocumentFieldsAsync();
}
