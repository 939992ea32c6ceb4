/*
 * Reads folder field items and updates the list of values a field offers.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface IFolderFieldService
{
    Task<CodeResponse<FolderFieldListDTO>> ListFolderFieldItems(FolderFieldRequest folderFieldRequest);
    /// <summary>
    /// An overload chosen by the request type: a process-based request returns a flat list of items
    /// instead of a FolderFieldListDTO.
    /// </summary>
    Task<CodeResponse<List<FolderFieldItem>>> ListFolderFieldItems(FolderFieldsByProcessIdRequest request);
    Task<CodeResponse<string>> UpdateFieldListOfValues(string userName, UpdateFieldListOfValuesRequest updateFieldListOfValuesRequest);
}
