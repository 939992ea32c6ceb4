/*
 * Lists the processes a user may access, the rights a user holds on processes and the document
 * templates allowed for a process, and sets a process's default template. Each method hands the
 * query to IProcessRepository and shapes the result into a response or DTO. Empty results in
 * ListProcesses and ListProcessesPermissions come back as unsuccessful responses rather than
 * exceptions. Template listing validates first and throws on invalid input.
 */
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using Microsoft.Data.SqlClient;
using Serilog;

namespace DORBENO.Services
{
    public class ProcessService : IProcessService
    {
        private readonly IProcessRepository _processRepository;
        private readonly IValidator<ListProcessAllowedTemplatesRequest> _listProcessAllowedTemplatesRequestValidator;
        private readonly ILogger _logger;
        private readonly TimeSpan _cacheExpiration = TimeSpan.FromHours(3);

        public ProcessService(
            IProcessRepository processRepository,
            IValidator<ListProcessAllowedTemplatesRequest> listProcessAllowedTemplatesRequestValidator,
            ILogger logger)
        {
            _processRepository = processRepository;
            _listProcessAllowedTemplatesRequestValidator = listProcessAllowedTemplatesRequestValidator;
            _logger = logger;
        }

        public async Task<Response<List<ProcessListItemDTO>>> ListProcesses(ListProcessRequest listProcessRequest)
        {
            _logger.Information("Starting ListProcesses for User {UserName}", listProcessRequest.UserName);

            var allowedProcesses = await _processRepository.GetAllowedProcesses(
                listProcessRequest.UserName, false);

            // With no allowed processes the caller gets null data, success false and a message,
            // and no exception is thrown.
            if (allowedProcesses.Count == 0)
            {
                _logger.Error("No processes found for User {UserName}", listProcessRequest.UserName);
                return new Response<List<ProcessListItemDTO>>(null, false,
                    $"No processes found for User {listProcessRequest.UserName}");
            }

            // Distinct relies on the element type's own equality to drop repeats. Version gets a
            // "v" prefix, so ProcessVersion 3 becomes "v3".
            var processes = allowedProcesses
                .Distinct()
                .Select(process => new ProcessListItemDTO
                {
                    Id = process.ProcessId,
                    Name = process.ProcessName,
                    Version = $"v{process.ProcessVersion}"
                }).ToList();

            _logger.Information("Successfully retrieved {ProcessCount} processes for User {UserName}", processes.Count,
                listProcessRequest.UserName);

            return new Response<List<ProcessListItemDTO>>(processes, true);
        }

        public async Task<Response<ATRightAllowRight[]>> ListProcessesPermissions(
            ListProcessAllowedRights listProcessAllowedRightsRequest)
        {
            var processesAllowedRights =
                await _processRepository.ListProcessesAllowedRights(listProcessAllowedRightsRequest);

            // Unlike ListProcesses, an empty result returns an empty array rather than null, still
            // with success false.
            if (processesAllowedRights.Length == 0)
            {
                _logger.Error("No process permissions found for User {UserName}",
                    listProcessAllowedRightsRequest.UserName);

                return new Response<ATRightAllowRight[]>(Array.Empty<ATRightAllowRight>(), false);
            }

            return new Response<ATRightAllowRight[]>(processesAllowedRights, true);
        }

        public async Task<Response<ProcessAllowedTemplateListDTO>> ListProcessesAllowedTemplates(
            ListProcessAllowedTemplatesRequest listProcessAllowedTemplatesRequest)
        {
            _logger.Information("Starting ListProcessesAllowedTemplates for ProcessId {ProcessId}",
                listProcessAllowedTemplatesRequest.ProcessId);

            // A failed rule throws here, before the repository is queried.
            await _listProcessAllowedTemplatesRequestValidator.ValidateAndThrowAsync(listProcessAllowedTemplatesRequest);

            _logger.Information("Validation successful for ProcessId {ProcessId}", listProcessAllowedTemplatesRequest.ProcessId);

            var processDetails = await _processRepository.ListProcessesAllowedTemplates(listProcessAllowedTemplatesRequest);

            _logger.Information("Retrieved process details from repository for ProcessId {ProcessId}", listProcessAllowedTemplatesRequest.ProcessId);

            // Each allowed template right becomes an item carrying its template's cabinet id and
            // name. The default flag is true only where that cabinet id equals DefaultDocTemplate.
            // For example, with default 7 and rights for cabinets 5 and 7, only 7 is flagged, and
            // with no match none are.
            var processes =
                new ProcessAllowedTemplateListDTO(processDetails.ProcessId, processDetails.AtprocessDocumentTemplateRights.Select(right =>
                    new ProcessAllowedTemplateListItem(right.DocumentTemplateObject.CabinetId,
                    right.DocumentTemplateObject.CabinetName, processDetails.DefaultDocTemplate == right.DocumentTemplateObject.CabinetId)
                    ).ToArray()
                );
            
            _logger.Information("Mapped process details to DTO for ProcessId {ProcessId}", listProcessAllowedTemplatesRequest.ProcessId);

            return new Response<ProcessAllowedTemplateListDTO>(processes, true);
        }

        public async Task UpdateProcessDefaultTemplate(UpdateProcessDefaultTemplateRequest updateProcessDefaultTemplateRequest)
        {
            // Repository exceptions propagate without being logged, and the success entry is
            // written only after the update completes.
            await _processRepository.UpdateProcessDefaultTemplate(updateProcessDefaultTemplateRequest);
            _logger.Information("Successfully updated default template for process {ProcessId}", updateProcessDefaultTemplateRequest.ProcessId);
        }
    }
}
