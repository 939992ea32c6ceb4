/*
 * Reads and sets the document templates that a process is limited to.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models.Request.Process;

namespace DORBENO.Core.Services;

public interface IProcessDocumentTemplateRightsService
{
    public Task UpdateProcessLimitTemplate(List<UpdateProcessDefaultTemplateRequest> requests);
    /// <summary>
    /// Takes a Guid process id.
    /// </summary>
    Task<List<ProcessDocumentTemplateRightsDTO>> ListProcessLimitTemplate(Guid processId);
}
