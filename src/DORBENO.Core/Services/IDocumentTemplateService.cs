/*
 * Lists, reads, creates and updates document templates, and reads the templates a limit request
 * allows.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface IDocumentTemplateService
{
    Task<Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>> ListDocumentTemplates(BaseRequest request);
    /// <summary>
    /// Returns a list for the limit request, while the single-template reads below take a
    /// GetDocumentTemplateRequest and return one DTO each.
    /// </summary>
    Task<Response<List<DocumentTemplateLimitResponseDTO>>> GetLimitDocumentTemplatesDataById(GetDocumentLimitTemplatesRequest request);
    Task<Response<DocumentTemplateResponseDTO>> GetDocumentTemplateDataById(GetDocumentTemplateRequest request);
    Task<Response<DocumentTemplateFieldListResponseDTO>> GetDocumentTemplateFieldsById(GetDocumentTemplateRequest request);
    /// <summary>
    /// The create and update methods return a plain Task, so errors can only surface as exceptions.
    /// </summary>
    Task CreateDocumentTemplate(CreateDocumentTemplateRequest request);
    Task UpdateDocumentCabinet(UpdateDocumentTemplateRequest request);
}
