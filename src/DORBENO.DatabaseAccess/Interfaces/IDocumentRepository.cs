using DORBENO.Core.Models.Request;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IDocumentRepository : IIWSRepository<Atdocument>
    {
        Task<List<Atdocument>> ListDocumentsByWorkItemReference(DocumentsRequest documentRequest);

        /// <returns>
        /// A list of dictionaries of field name and field value.
        /// </returns>
        Task<List<Dictionary<string, object>>> GetTemplateDataAsync(string tableName, List<string> fields, int[] documentIds);

        /// <summary>
        /// Like the other write methods here, this takes the acting user name as well as the
        /// request.
        /// </summary>
        Task<Atdocument> RenameDocumentAsync(string userName, RenameDocumentRequest renameDocumentRequest);

        Task<Atdocument> UpdateDocumentContentAsync(string userName, UpdateDocumentContentRequest updateDocumentContentRequest);

        Task UpdateDocumentFields(string userName, UpdateDocumentFieldListRequest updateDocumentFieldListRequest);

        /// <summary>
        /// The template to remove is passed as a string, separately from the field list request.
        /// </summary>
        Task ChangeTemplateForDocument(string userName, string templateToRemoveRecord, UpdateDocumentFieldListRequest updateDocumentFieldListRequest);

        /// <summary>
        /// The permanently flag picks between two delete modes. Check the bool result instead of
        /// assuming the document is gone.
        /// </summary>
        Task<bool> DeleteDocumentAsync(int documentId, bool permanently);


        /// <summary>
        /// Creates a new document in the database.
        /// </summary>
        /// <param name="userName">The user name performin the action</param>
        /// <param name="document">The document to create</param>
        Task<Atdocument> AddDocumentAsync(string userName, AddDocumentRequest document);
    }
}
