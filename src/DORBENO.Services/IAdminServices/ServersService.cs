/*
 * Handles the admin operations on servers: listing, reading, creating, updating and deleting
 * server records through the server repository, each record mapped to a ServerDetailsDTO. Reads
 * and updates by host name give a NotFound response when no record matches, while delete reports
 * that with false. The list and a newly created server are mapped without children. Single reads
 * and updates include the server's schedules and event definitions, with the next run of each
 * recurring schedule computed from its cron expression.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.DTO.IAdmin.Servers;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Cronos;
using Serilog;

namespace DORBENO.Services.IAdminServices
{
    public class ServersService : IServersService
    {
        private readonly IServerRepository _serverRepository;
        private readonly ILogger _logger;

        public ServersService(IServerRepository serverRepository, ILogger logger)
        {
            _serverRepository = serverRepository;
            _logger = logger;
        }

        public async Task<CodeResponse<List<ServerDetailsDTO>>> GetServersAsync()
        {
            _logger.Information("Fetching all servers");

            var servers = await _serverRepository.ListAsync();

            // Passing false leaves both child lists of every DTO null.
            List<ServerDetailsDTO> response = servers.Select(s => ToDetails(s, false)).ToList();

            return new CodeResponse<List<ServerDetailsDTO>>(ResponseCode.OK, null, response);
        }

        public async Task<CodeResponse<ServerDetailsDTO>> GetServerDetailsAsync(string hostName)
        {
            var server = await _serverRepository.GetByNameAsync(hostName);
            if (server == null)
            {
                _logger.Warning("Server {HostName} not found", hostName);
                return new CodeResponse<ServerDetailsDTO>(ResponseCode.NotFound, "Server not found", null);
            }

            return new CodeResponse<ServerDetailsDTO>(ResponseCode.OK, null, ToDetails(server, true));
        }

        public async Task<CodeResponse<ServerDetailsDTO>> CreateServerAsync(CreateServerRequestDTO createServerRequest)
        {
            _logger.Information("Creating server {HostName}", createServerRequest.HostName);

            // Status and RunExpired are not taken from the request; ToDetails shows a null
            // RunExpired as false.
            var server = new Atserver
            {
                HostName = createServerRequest.HostName,
                LogLevel = createServerRequest.LogLevel,
                LogFile = createServerRequest.LogFile,
                Limit = createServerRequest.Limit,
                Interval = createServerRequest.Interval
            };

            await _serverRepository.AddAsync(server);

            // Mapped without children, so the returned DTO's schedule and event lists are null.
            return new CodeResponse<ServerDetailsDTO>(ResponseCode.OK, null, ToDetails(server, false));
        }

        public async Task<CodeResponse<ServerDetailsDTO>> UpdateServerAsync(string hostName, UpdateServerRequestDTO updateServerRequest)
        {
            // The host name only locates the record and is never changed. The four settings below
            // are overwritten from the request, not merged with the stored values.
            var server = await _serverRepository.GetByNameAsync(hostName);
            if (server == null)
            {
                _logger.Warning("Server {HostName} not found", hostName);
                return new CodeResponse<ServerDetailsDTO>(ResponseCode.NotFound, "Server not found", null);
            }

            server.LogLevel = updateServerRequest.LogLevel;
            server.LogFile = updateServerRequest.LogFile;
            server.Limit = updateServerRequest.Limit;
            server.Interval = updateServerRequest.Interval;

            await _serverRepository.UpdateAsync(server);

            return new CodeResponse<ServerDetailsDTO>(ResponseCode.OK, null, ToDetails(server, true));
        }

        /// <summary>
        /// Returns false rather than a CodeResponse for an unknown host; returns true once the
        /// repository delete has returned.
        /// </summary>
        public async Task<bool> DeleteServerAsync(string hostName)
        {
            var server = await _serverRepository.GetByNameAsync(hostName);
            if (server == null)
            {
                return false;
            }

            await _serverRepository.DeleteAsync(server);

            return true;
        }

        /// <summary>
        /// Null LogLevel, Limit, Interval and Priority become 0, a null RunExpired becomes false,
        /// and missing schedule or task type names become "Unknown". With withChildren, a recurring
        /// schedule's next run is the next cron occurrence after the current UTC time; for example,
        /// "0 * * * *" at 10:15 UTC gives 11:00. Such a schedule needs an expression Cronos can
        /// parse, or Parse throws. Other schedule types get null. Without children, both lists are
        /// null instead of empty.
        /// </summary>
        private static ServerDetailsDTO ToDetails(Atserver server, bool withChildren)
        {
            return new ServerDetailsDTO(
                server.HostName,
                server.LogLevel ?? 0,
                server.LogFile,
                server.Limit ?? 0,
                server.Interval ?? 0,
                server.Status,
                server.RunExpired ?? false,
                withChildren ? server.AtscheduledItems.Select(s => new ScheduleDetailsDTO(
                    s.ScheduleId,
                    s.Name,
                    s.ServerHost,
                    s.Description,
                    s.Enabled,
                    s.Priority ?? 0,
                    s.WaitForCompletion,
                    s.ScheduleType?.ScheduleTypeName ?? "Unknown",
                    s.ScheduleTypeId,
                    s.Status?.StatusName,
                    s.LastRun,
                    s.ScheduleTypeId == (int)Core.Enums.IAdmin.Schedule.Recurring ? (CronExpression.Parse(s.RecurrenceExpression).GetNextOccurrence(DateTime.UtcNow)) : null,
                    s.LastRunStatus?.StatusName,
                    s.AtscheduledTasks.Select(t => new ScheduleTaskDTO(
                        t.TaskId,
                        t.TaskName,
                        t.TaskType?.TaskTypeName ?? "Unknown",
                        t.CommandText,
                        t.ExecutablePath,
                        t.OnSuccessActionId,
                        t.OnFailureActionId,
                        t.Enabled,
                        t.SortOrder
                    )).ToList(),
                    s.RecurrenceExpression,
                    s.StartTime,
                    s.ExpireTime,
                    s.CreatedAt,
                    s.UpdatedAt
                )).ToList() : null,
                withChildren ? server.AteventDefinitions.Select(e => new EventDefinitionDTO(
                    e.EventId,
                    e.ProcessId,
                    e.EventName,
                    e.PositionX,
                    e.PositionY,
                    e.EventTypeId,
                    e.Server,
                    e.ExpirationInterval,
                    e.JoinEventId,
                    e.ProcessAtServer,
                    e.Script,
                    e.ScriptLanguage,
                    e.ExScript,
                    e.ExpirationInstance,
                    e.NextEventId,
                    e.Action
                )).ToList() : null
            );
        }
    }
}
