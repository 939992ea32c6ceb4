/*
 * Reads and updates per-process limits on document templates through one repository. The update
 * passes the whole request list to the repository and then logs. The listing loads the rows whose
 * ProcessObjectId equals the given Guid and maps each one to a DTO.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using Serilog;

namespace DORBENO.Services;

public class ProcessDocumentTemplateRightsService : IProcessDocumentTemplateRightsService
{
    private readonly IProcessDocumentTemplateRightsRepository _processDocumentTemplateRightsRepository;
    private readonly ILogger _logger;

    public ProcessDocumentTemplateRightsService(
        IProcessDocumentTemplateRightsRepository processDocumentTemplateRightsRepository,
        ILogger logger)
    {
        _processDocumentTemplateRightsRepository = processDocumentTemplateRightsRepository;
        _logger = logger;
    }

    public async Task UpdateProcessLimitTemplate(List<UpdateProcessDefaultTemplateRequest> requests)
    {
        await _processDocumentTemplateRightsRepository.UpdateLimitTemplate(requests);
        // Only the first request's ProcessId is logged, and an empty list logs null through the ?.
        // operator.
        _logger.Information("Successfully updated limit template for process {ProcessId}", requests.FirstOrDefault()?.ProcessId);
    }

    public async Task<List<ProcessDocumentTemplateRightsDTO>> ListProcessLimitTemplate(Guid processId)
    {
        var templates = await _processDocumentTemplateRightsRepository.ListAsync(
            template => template.ProcessObjectId == processId
        );
        _logger.Information("Successfully retrieved limit document template");
        // The stored AllowRights value is cast straight to ATRightAllowRight with no range check,
        // so an undefined number passes through unchanged.
        return templates.Select(r => new ProcessDocumentTemplateRightsDTO
        {
            ProcessObjectId = r.ProcessObjectId,
            DocumentTemplateObjectId = r.DocumentTemplateObjectid,
            AllowRight = (Core.Enums.ATRightAllowRight)r.AllowRights,
        }).ToList();
    }
}
