/*
 * Returns folder field definitions grouped in lists under integer keys.
 */
using DORBENO.Importer.Abstractions.DTO;

namespace DORBENO.Importer.Abstractions.Services;

public interface IFolderFieldService
{
    Task<Dictionary<int, List<FolderFieldDto>>> GetValidFolderFieldsAsync();
}
