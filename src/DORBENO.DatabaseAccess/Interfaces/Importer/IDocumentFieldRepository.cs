/*
 * Declares one query returning document field lists grouped by integer key.
 */
using DORBENO.Importer.Abstractions.DTO;

namespace DORBENO.DatabaseAccess.Interfaces.Importer;

public interface IDocumentFieldRepository
{
    Task<Dictionary<int, List<DocumentFieldDto>>> GetDocumentFieldsAsync();
}
