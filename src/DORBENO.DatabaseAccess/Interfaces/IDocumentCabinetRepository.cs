using System;
using System.Threading.Tasks;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using System.Collections.Generic;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IDocumentCabinetRepository : IIWSRepository<AtdocumentCabinet>
    {
        /// <summary>
        /// This overload takes no process id and returns an array instead of a single template.
        /// </summary>
        Task<AtdocumentCabinet[]> GetProcessDefaultDocumentTemplate();

        /// <summary>
        /// Same lookup as above, but for one process.
        /// </summary>
        Task<AtdocumentCabinet> GetProcessDefaultDocumentTemplate(int processId);

        /// <summary>
        /// Returns the document template and associated allowed fields for the given user.
        /// </summary>
        /// <param name="userName">Full user name, including the domain.</param>
        /// <param name="templateId">Document template id.</param>
        /// <returns> <see cref="AtdocumentCabinet" /> used for documents access and tasks. </returns>
        Task<AtdocumentCabinet> GetAllowedTemplateFields(string userName, int templateId);

        /// <summary>
        /// Looks a template up by its int id. GetDocumentTemplatesByIds takes Guid object ids
        /// instead.
        /// </summary>
        Task<AtdocumentCabinet> GetDocumentTemplateById(int templateId);

        Task<List<AtdocumentCabinet>> GetDocumentTemplatesByIds(Guid[] objectIds);

        /// <summary>
        /// Create and update take request models rather than entities and return nothing.
        /// </summary>
        Task CreateDocumentTemplate(CreateDocumentTemplateRequest request);

        Task UpdateDocumentTemplate(UpdateDocumentTemplateRequest request);
    }
}
