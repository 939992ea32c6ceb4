/*
 * Declares one query returning folder field lists grouped by integer key.
 */
using DORBENO.Importer.Abstractions.DTO;

namespace DORBENO.DatabaseAccess.Interfaces.Importer;

public interface IFolderFieldRepository
{
    Task<Dictionary<int, List<FolderFieldDto>>> GetFolderFieldsAsync();
}
