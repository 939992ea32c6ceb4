/*
 * Lists the tracking records of one work item after checking that the requesting user may see
 * them. The request's reference id leads to a work item reference, then to its queue, then to that
 * queue's event definition. The event type picks the rights check: user-type events check who the
 * reference is assigned to, and queue-type events check process rights. Only when a check passes
 * are the work item's tracking records loaded and mapped to list DTOs. The injected repositories
 * and logger are assigned once in the constructor and read by the single method.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.Core.DTO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DORBENO.DatabaseAccess.FenvozoDataModels;


namespace DORBENO.Services
{
    public class TrackingRecordService: ITrackingRecordService
	{
        ITrackingRecordRepository _trackingRecordRepository;
        private readonly ILogger _logger;
        IEventDefinitionRepository _eventDefinitionRepository;
        IWorkItemReferenceRepository _workItemReferenceRepository;
        IProcessRepository _processRepository;
        IRightsRepository _rightsRepository;
        IQueueRepository _queueRepository;

        public TrackingRecordService(ITrackingRecordRepository trackingRecordRepository, ILogger logger,IEventDefinitionRepository eventDefinitionRepository, IWorkItemReferenceRepository workItemReferenceRepository, IProcessRepository processRepository, IRightsRepository rightsRepository, IQueueRepository queueRepository)
        {
            _trackingRecordRepository = trackingRecordRepository;
            _logger = logger;
            _eventDefinitionRepository= eventDefinitionRepository;
            _workItemReferenceRepository= workItemReferenceRepository;
            _processRepository= processRepository;
            _rightsRepository= rightsRepository;
            _queueRepository = queueRepository;
        }

        /// <summary>
        /// Returns BadRequest, NotFound or Unauthorized as response codes instead of throwing. Only
        /// unexpected exceptions leave the method, after being logged.
        /// </summary>
        public async Task<CodeResponse<List<TrackingRecordListItemDTO>>> ListTrackingRecords(TrackingRecordRequest trackingRecordRequest)
        {
            _logger.Information("Starting tracking retrieval for WorkItemReferenceId {WorkItemReferenceId} requested by User {UserName}", trackingRecordRequest.WorkItemReferenceId, trackingRecordRequest.UserName);

            try
            {
                // Validate WorkItemReferenceId
                if (trackingRecordRequest.WorkItemReferenceId == 0)
                {
                    // A zero id is rejected before any repository call. Any other value, negative
                    // ones included, goes on to the lookup.
                    return new CodeResponse<List<TrackingRecordListItemDTO>>(ResponseCode.BadRequest, "Work Item Reference Id should be greater than null");
                }

                // Retrieve the WorkItemReference
                var workItemReference = await _workItemReferenceRepository.FindAsync(wReference => wReference.WorkItemReferenceId == trackingRecordRequest.WorkItemReferenceId,i=>i.WorkItem);
                // The reference is loaded with its WorkItem included, because the queue branch
                // reads WorkItem.ProcessId.
                if (workItemReference == null)
                {
                    return new CodeResponse<List<TrackingRecordListItemDTO>>(ResponseCode.NotFound, $"Work Item Reference {trackingRecordRequest.WorkItemReferenceId} not found");
                }

                // Retrieve the Queue associated with the WorkItemReference
                var queue = await _queueRepository.FindAsync(q => q.Id == workItemReference.QueueId);

                // Retrieve the EventDefinition
                var eventDefinition = queue == null ? null : await _eventDefinitionRepository.FindAsync(atEvent => atEvent.EventId == queue.EventId && (atEvent.EventTypeId == (int)ATEventType.User || atEvent.EventTypeId == (int)ATEventType.Queue),includeEntities: atEvent=>atEvent.AtinboxEvents);

                // Rights validation
                if (eventDefinition?.EventTypeId == (int)ATEventType.User)
                {
                    // For user-type events the request is refused only when the reference is
                    // assigned to someone else. The comparison ignores case under the current
                    // culture, so "jdoe" matches "JDOE". An unassigned reference (null AssignedTo)
                    // passes.
                    if (workItemReference.AssignedTo != null && !workItemReference.AssignedTo.Equals(trackingRecordRequest.UserName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        _logger.Information("User {UserName} is assigned to inbox {QueueId}", trackingRecordRequest.UserName, workItemReference.QueueId);
                        // The returned message echoes the requesting user name and the queue id.
                        return new CodeResponse<List<TrackingRecordListItemDTO>>(ResponseCode.Unauthorized, $"User {trackingRecordRequest.UserName} is assigned to inbox {workItemReference.QueueId}");
                    }
                }
                else if (eventDefinition?.EventTypeId == (int)ATEventType.Queue)
                {
                    // The process is found through the work item loaded with the reference. Its
                    // ObjectId is the object the ViewTracking rights are checked against.
                    var process = await _processRepository.FindAsync(process => process.ProcessId == workItemReference.WorkItem.ProcessId);
                    var rightList = await _rightsRepository.ListUserRelatedRights(trackingRecordRequest.UserName, ObjectType.Process, ATRightAllowRight.ViewTracking, new Guid[] { process.ObjectId });

                    // Access is granted if the user holds at least one ViewTracking right on the
                    // process, or if the reference is assigned to them. This equality check is
                    // ordinal and case-sensitive. With no rights, AssignedTo "JDOE" and user
                    // "jdoe", the result is Unauthorized.
                    if (rightList.Count == 0 && workItemReference.AssignedTo != trackingRecordRequest.UserName)
                    {
                        _logger.Warning("User {UserName} does not have rights to view tracking for WorkItemReferenceId {WorkItemReferenceId}", trackingRecordRequest.UserName, trackingRecordRequest.WorkItemReferenceId);
                        return new CodeResponse<List<TrackingRecordListItemDTO>>(ResponseCode.Unauthorized, "User does not have rights to view tracking");
                    }
                }
                else
                {
                    // Reached when the queue is missing, when no user- or queue-type event
                    // definition matches, or when the type is neither. The null-conditional reads
                    // log nulls instead of throwing.
                    _logger.Warning("EventTypeId {EventTypeId} for Event {EventName} is not recognized", eventDefinition?.EventTypeId, eventDefinition?.EventName);
                    return new CodeResponse<List<TrackingRecordListItemDTO>>(ResponseCode.BadRequest, "Event type is not recognized");
                }
                  
                // Retrieve tracking records of the work item
                var trackingForms = await _trackingRecordRepository.ListAsync(record => record.WorkItemId == workItemReference.WorkItemId, includeEntities:[record => record.TrackingDefinition, record=>record.LastAction]);

                // Logged after the records are fetched and before mapping, so a mapping exception
                // still follows this success message.
                _logger.Information("Successfully retrieved tracking data for WorkItemReferenceId {WorkItemReferenceId}", trackingRecordRequest.WorkItemReferenceId);

                List<TrackingRecordListItemDTO> trackingRecordLists = new List<TrackingRecordListItemDTO>();
                foreach (var trackingForm in trackingForms)
                {
                    // TrackingDefinition is dereferenced directly and LastAction only null-safely,
                    // so a record without a last action gets a null LastAction name. Both rely on
                    // the includes in the ListAsync call.
                    TrackingRecordListItemDTO trackingRecordList = new TrackingRecordListItemDTO() { Id = trackingForm.Id, TrackingDate = trackingForm.TrackingDate, WorkItemId = trackingForm.WorkItemId, EventId = trackingForm.TrackingDefinition.EventId, UserName = trackingForm.UserName, LastAction = trackingForm.LastAction?.ButtonName, Message = trackingForm.Message, Description= trackingForm.TrackingDefinition.Description };
                    trackingRecordLists.Add(trackingRecordList);
                }
                // An item with no tracking records yields OK with an empty list.
                return new CodeResponse<List<TrackingRecordListItemDTO>>(ResponseCode.OK, data: trackingRecordLists);
            }
            catch (Exception ex)
            {
                // The exception is logged with the request's identifiers and rethrown with its
                // original stack trace, so callers still see the failure.
                _logger.Error(ex, "Error occurred while retrieving tracking for WorkItemId {WorkItemReferenceId} requested by User {UserName}", trackingRecordRequest.WorkItemReferenceId, trackingRecordRequest.UserName);
                throw;
            }
        }
    }
}
