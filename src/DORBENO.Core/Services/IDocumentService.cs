/*
 * Reads and changes documents. The reads take only a request, while every method that changes a
 * document also takes the user name of the caller.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface IDocumentService
{
    Task<Response<List<DocumentListItemDTO>>> ListDocumentFields(DocumentsRequest documentRequest);
    Task<Response<DocumentDTO>> GetDocument(DocumentRequest documentRequest);
    Task<CodeResponse<DocumentListItemDTO>> RenameDocument(string userName, RenameDocumentRequest renameDocumentRequest);
    Task<CodeResponse<DocumentListItemDTO>> UpdateDocumentContent(string userName, UpdateDocumentContentRequest updateDocumentContentRequest);
    /// <summary>
    /// Returns a plain Task with no result wrapper, so a failure can only show up as an exception.
    /// </summary>
    Task UpdateDocumentFields(string userName, UpdateDocumentFieldListRequest updateDocumentFieldListRequest);
    /// <summary>
    /// The permanently flag chooses between a permanent delete and one that is not permanent; the
    /// id is passed directly, not in a request.
    /// </summary>
    Task<Response<string>> DeleteDocument(string userName, int documentId, bool permanently);
    Task<Response<DocumentListItemDTO>> AddDocument(string userName, AddDocumentRequest documentRequest);
}
