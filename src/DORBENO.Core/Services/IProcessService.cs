/*
 * Lists processes, the rights allowed on them and their allowed templates, and sets a process
 * default template.
 */
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;

namespace DORBENO.Core.Services;

public interface IProcessService
{
    Task<Response<List<ProcessListItemDTO>>> ListProcesses(ListProcessRequest listProcessRequest);
    /// <summary>
    /// Returns the allowed rights as an array of ATRightAllowRight values, so a caller checks
    /// rights by enum member.
    /// </summary>
    Task<Response<ATRightAllowRight[]>> ListProcessesPermissions(ListProcessAllowedRights listProcessAllowedRightsRequest);
    /// <summary>
    /// Returns a plain Task, so failure can only show up as an exception.
    /// </summary>
    Task UpdateProcessDefaultTemplate(UpdateProcessDefaultTemplateRequest updateProcessDefaultTemplateRequest);
    Task<Response<ProcessAllowedTemplateListDTO>> ListProcessesAllowedTemplates(ListProcessAllowedTemplatesRequest listProcessAllowedTemplatesRequest);
}
