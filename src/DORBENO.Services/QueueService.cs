/*
 * Returns the queues a user may access within one process, together with that process's id and
 * name. A ProcessId of 0 gives a BadRequest code response without touching the repository.
 * Otherwise the repository's queues are mapped into one DTO.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using Serilog;

namespace DORBENO.Services;

public class QueueService : IQueueService
{
    private IQueueRepository _queueRepository;
    private ILogger _logger;

    public QueueService(IQueueRepository queueRepository, ILogger logger)
    {
        _queueRepository = queueRepository;
        _logger = logger;
    }

    public async Task<CodeResponse<ListQueuesResponseDTO>> ListQueues(ListQueuesRequest listQueuesRequest)
    {
        // Only the value 0 is rejected here, and the check runs before any logging or repository
        // call.
        if(listQueuesRequest.ProcessId == 0)
        {
            _logger.Error("ProcessId {processId} is required for ListQueues or should be more then 0", listQueuesRequest.ProcessId);
            return new CodeResponse<ListQueuesResponseDTO>(ResponseCode.BadRequest,
                "ProcessId is required for ListQueues or should be more then 0");
        }
        _logger.Information("Starting ListQueues for User {UserName}", listQueuesRequest.UserName);

        var queues = await _queueRepository.GetAllowedQueues(listQueuesRequest);

        if (queues.Count == 0)
        {
            _logger.Error("No queues found for User {UserName}", listQueuesRequest.UserName);
            // No queues still returns OK, with no message and no payload, so callers tell this
            // case apart by the missing data rather than by the code.
            return new CodeResponse<ListQueuesResponseDTO>(ResponseCode.OK, null);
        }

        // Here queues is non-empty, so FirstOrDefault returns the first queue's Process. That
        // Process supplies the id and name for the whole response.
        var processDefinition = queues.Select(queue => queue.Process).FirstOrDefault();

        // The queue items are materialised with ToList and exposed through AsReadOnly, so callers
        // cannot add or remove entries.
        var queueListItem = new ListQueuesResponseDTO
        {
            ProcessId = processDefinition.ProcessId,
            ProcessName = processDefinition.ProcessName,
            Queues = queues.Select(q => new QueueListItem
            {
                QueueId = q.Id,
                QueueName = q.Queue,
                QueueAlias = q.Alias,
                Signable = q.Signable
            }).ToList().AsReadOnly()
        };

        _logger.Information("Successfully retrieved queues for User {UserName}", listQueuesRequest.UserName);

        return new CodeResponse<ListQueuesResponseDTO>(ResponseCode.OK, null, queueListItem);
    }
}
