/*
 * Coordinates work item operations on top of the repositories: listing a queue or a user's inbox,
 * creating, cloning, locking, unlocking, forwarding, renaming and deleting. Before changing data
 * it asks the rights repository for the user's rights on a process, button or field, and an empty
 * result is read as "not allowed". Lock, unlock and forward also load trigger definitions for the
 * work item and run each through a processor resolved from the service provider by its action key.
 * Email processors get extra routing details from the work item reference. Two private mappers
 * turn work item references into list DTOs, one from separately loaded field definitions and one
 * from the field instances attached to the work item itself.
 */
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.EventTrigger;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Services.EventTrigger;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System.Globalization;

namespace DORBENO.Services;

/// <summary>
/// Keeps no state besides its injected dependencies, so each public method stands alone and none
/// has to be called before another. Some methods report failures as a CodeResponse status, while
/// others throw and leave the mapping of the exception to the caller.
/// </summary>
public class WorkItemService : IWorkItemService
{
    private readonly IWorkItemReferenceRepository _workItemReferenceRepository;
    private readonly IRightsRepository _rightsRepository;
    private readonly IProcessRepository _processRepository;
    private readonly IQueueRepository _queueRepository;
    private readonly IButtonRepository _buttonRepository;
    private readonly IDocumentCabinetDefinitionRepository _documentCabinetDefinitionRepository;
    private readonly IEventDefinitionRepository _eventDefinitionRepository;
    private readonly IFieldDefinitionRepository _fieldDefinitionRepository;
    private readonly ITriggerDefinitionRepository _triggerDefinitionRepository;
    /// <summary>
    /// Used only by CreateWorkItemAsync, where ValidateAndThrowAsync throws a ValidationException
    /// on the first failed run instead of returning a result object.
    /// </summary>
    private readonly IValidator<CreateWorkItemRequest> _createWorkItemRequestValidator;
    /// <summary>
    /// Used only at the end of a successful forward, to remove any pending entry for the forwarded
    /// reference.
    /// </summary>
    private readonly IPendingWorkItemReferenceRepository _pendingWorkItemReferenceRepository;
    /// <summary>
    /// Used as a keyed lookup: each trigger's ActionId is cast to ATTriggerAction and used as the
    /// key to resolve an ITriggerProcessor.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger _logger;

    public WorkItemService(IWorkItemReferenceRepository workItemReferenceRepository,
                           IRightsRepository rightsRepository,
                           IProcessRepository processRepository,
                           IQueueRepository queueRepository,
                           IButtonRepository buttonRepository,
                           IDocumentCabinetDefinitionRepository documentCabinetDefinitionRepository,
                           IEventDefinitionRepository eventDefinitionRepository,
                           IFieldDefinitionRepository fieldDefinitionRepository,
                           ITriggerDefinitionRepository triggerDefinitionRepository,
                           IValidator<CreateWorkItemRequest> createWorkItemRequestValidator,
                           IPendingWorkItemReferenceRepository pendingWorkItemReferenceRepository,
                           IServiceProvider serviceProvider,
                           ILogger logger)
    {
        _workItemReferenceRepository = workItemReferenceRepository;
        _rightsRepository = rightsRepository;
        _processRepository = processRepository;
        _queueRepository = queueRepository;
        _buttonRepository = buttonRepository;
        _documentCabinetDefinitionRepository = documentCabinetDefinitionRepository;
        _eventDefinitionRepository = eventDefinitionRepository;
        _fieldDefinitionRepository = fieldDefinitionRepository;
        _triggerDefinitionRepository = triggerDefinitionRepository;
        _createWorkItemRequestValidator = createWorkItemRequestValidator;
        _pendingWorkItemReferenceRepository = pendingWorkItemReferenceRepository;
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    /// <summary>
    /// Returns the work items in one queue that the repository lets the user see, each with one
    /// field entry per field definition the repository returns for those items, queue and user.
    /// </summary>
    public async Task<CodeResponse<List<WorkItemListItemDTO>>> ListWorkItems(WorkItemByQueueRequest workItemByQueueRequest)
    {
        // Only zero is rejected here; a negative queue ID passes this check and goes on to the
        // repository.
        if (workItemByQueueRequest.QueueId == 0)
        {
            _logger.Error("Queue {workItemRequest.QueueId} is required for List work items or should be more then 0",
                         workItemByQueueRequest.QueueId);
            return new CodeResponse<List<WorkItemListItemDTO>>(ResponseCode.BadRequest,
                                                               "Queue ID is required");
        }

        _logger.Information("Starting ListWorkItems for User {UserName} and queue {queueId}",
                           workItemByQueueRequest.UserName,
                           workItemByQueueRequest.QueueId);

        List<AtworkItemReference> workItemReferences = await _workItemReferenceRepository.GetAllowedWorkItems(workItemByQueueRequest);
        // Collects the IDs of all listed work items so that field definitions and their instances
        // are fetched in one call, not one call per item; the mapper later picks each item's own
        // instances by WorkItemId.
        int[] workItemIds = workItemReferences.Select(wiReference => wiReference.WorkItem.WorkItemId).ToArray();
        List<AtfieldDefinition> fieldList = await _fieldDefinitionRepository.ListFieldDefinitionsAndInstancesByWorkItemIdAndQueueIdAsync(workItemIds,
                                                                                                 workItemByQueueRequest.QueueId,
                                                                                                 workItemByQueueRequest.UserName);

        // An empty result is not an error status: the caller gets OK with an explanatory message
        // and no data list.
        if (workItemReferences == null || !workItemReferences.Any())
        {
            _logger.Error("No work item was found using queue ID {queueId} as parameter",
                         workItemByQueueRequest.QueueId);
            return new CodeResponse<List<WorkItemListItemDTO>>(ResponseCode.OK,
                                                               $"No work item was found using queue ID {workItemByQueueRequest.QueueId} as parameter");
        }

        // Capacity is set to the reference count because exactly one DTO is added per reference.
        List<WorkItemListItemDTO> workItemListItems = new(workItemReferences.Count);
        foreach (AtworkItemReference workItemReference in workItemReferences)
        {
            // Uses the overload that takes the shared definition list, so every item gets an entry
            // for every definition, even where it has no stored value.
            var dtoItem = MapAtWorkItemReferenceDTO(workItemReference, fieldList);

            workItemListItems.Add(dtoItem);
        }

        _logger.Information("Successfully retrieved {Count} work items for User {UserName}",
                           workItemListItems.Count,
                           workItemByQueueRequest.UserName);

        return new CodeResponse<List<WorkItemListItemDTO>>(ResponseCode.OK,
                                                           string.Empty,
                                                           workItemListItems);
    }

    /// <summary>
    /// Inbox overload, chosen by the BaseRequest parameter type; it lists the work items that
    /// GetInboxWorkItems returns for the user across queues, not for a single queue.
    /// </summary>
    public async Task<CodeResponse<List<WorkItemInboxListItemDto>>> ListWorkItems(BaseRequest request)
    {
        // Null request and empty user name are both answered with BadRequest before the repository
        // is called.
        if (request == null)
        {
            _logger.Error("ListWorkItems inbox method called with null request");
            return new CodeResponse<List<WorkItemInboxListItemDto>>(ResponseCode.BadRequest, "Request cannot be null");
        }

        if (string.IsNullOrEmpty(request.UserName))
        {
            _logger.Error("ListWorkItems inbox method called with empty username");
            return new CodeResponse<List<WorkItemInboxListItemDto>>(ResponseCode.BadRequest, "Username is required");
        }

        _logger.Information("Starting ListWorkItems inbox for user {UserName}", request.UserName);

        // Unlike the queue overload, any exception here, including one from the projection below,
        // is turned into an InternalServerError response carrying the exception message and is not
        // rethrown.
        try
        {
            List<AtworkItemReference> allWorkItems = await _workItemReferenceRepository.GetInboxWorkItems(request);

            // No items gives OK with a message and no data, the same as the queue overload.
            if (allWorkItems == null || !allWorkItems.Any())
            {
                _logger.Warning("No inbox work items found for user {UserName}", request.UserName);
                return new CodeResponse<List<WorkItemInboxListItemDto>>(ResponseCode.OK, $"No inbox work items found for user {request.UserName}");
            }

            // The projection dereferences the WorkItem, Process and Queue navigations, so a
            // reference that arrives without them throws and ends in the InternalServerError
            // branch. ProcessName joins name and version; a process named "Invoice" at version 3
            // becomes "Invoice v3".
            List<WorkItemInboxListItemDto> workItemListItems = allWorkItems.Select(item => new WorkItemInboxListItemDto
            {
                WorkItemReferenceId = item.WorkItemReferenceId,
                WorkItemId = item.WorkItemId,
                LockedBy = item.WorkItem.LockedBy,
                ProcessId = item.WorkItem.ProcessId,
                ProcessName = $"{item.WorkItem.Process.ProcessName} v{item.WorkItem.Process.ProcessVersion}",
                QueueId = item.QueueId,
                QueueName = item.Queue.Queue,
                Description = item.WorkItem.WorkItemName,
                Created = item.WorkItem.Created,
                Creator = item.WorkItem.Creator,
                SentBy = item.LastAction,
                AssignedTo = item.AssignedTo
            }).ToList();

            _logger.Information("Successfully retrieved {Count} inbox work items for user {UserName}",
                               workItemListItems.Count,
                               request.UserName);

            return new CodeResponse<List<WorkItemInboxListItemDto>>(ResponseCode.OK, "", workItemListItems);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error retrieving inbox work items for user {UserName}", request.UserName);
            return new CodeResponse<List<WorkItemInboxListItemDto>>(ResponseCode.InternalServerError, "An error occurred while retrieving inbox work items: " + ex.Message);
        }
    }

    /// <summary>
    /// Validates the request, then checks rights in a fixed order: create right on the process,
    /// attach right when documents are present, edit right on every requested folder field, and
    /// edit right on every requested document field. Only when all of these pass does it create the
    /// work item. Any denial throws ForbiddenAccessException rather than returning a status.
    /// </summary>
    public async Task<Response<WorkItemListItemDTO>> CreateWorkItemAsync(CreateWorkItemRequest createWorkItemRequest, string userName)
    {
        // Validation runs before any database access, so an invalid request never reaches the
        // rights or process lookups.
        await _createWorkItemRequestValidator.ValidateAndThrowAsync(createWorkItemRequest);

        // Check if the user is allow to create a new work item
        AtprocessDefinition process = await _processRepository.FindAsync(p => p.ProcessId == createWorkItemRequest.ProcessId,
                                                                                   p => p.AtfieldDefinitions);
        // The process is loaded with its field definitions included because the folder field check
        // below needs their ObjectIds. Process rights are looked up by the process ObjectId, not
        // by ProcessId.
        List<Atright> userCreateWorkItemRight = await _rightsRepository.ListUserRelatedRights(userName,
                                                                                           ObjectType.Process,
                                                                                           ATRightAllowRight.CreateWorkitem,
                                                                                           process.ObjectId);

        if (userCreateWorkItemRight.Count == 0)
        {
            _logger.Error("User {UserName} is not allowed to add workitem",
                         userName);

            throw new ForbiddenAccessException($"User {userName} is not allowed to add workitem");
        }

        // If the work item has documents the user needs the right attach_document_from_template
        List<Atright> userAttachDocumentRight = await _rightsRepository.ListUserRelatedRights(userName,
                                                                                              ObjectType.Process,
                                                                                              ATRightAllowRight.AttachDocument,
                                                                                              process.ObjectId);

        // The attach right matters only when the request carries at least one document; without
        // documents a user who lacks this right still passes.
        if (userAttachDocumentRight.Count == 0 && createWorkItemRequest.Documents.Any())
        {
            _logger.Error("User {UserName} is not allowed to attach document",
                         userName);

            throw new ForbiddenAccessException($"User {userName} is not allowed to add workitem");
        }

        // Check folder fields
        int[] fieldIds = createWorkItemRequest.FolderFields.Select(f => f.FolderFieldId).ToArray();
        // With no folder fields requested, the folder field rights lookup is skipped entirely.
        if (fieldIds.Length != 0)
        {
            // Requested field IDs are turned into ObjectIds using only this process's field
            // definitions. An ID that is not defined on the process yields no ObjectId and so
            // takes no part in the check below.
            Guid[] fieldObjectIds = process.AtfieldDefinitions.Where(f => fieldIds.Contains(f.FieldId)).Select(field => field.ObjectId).ToArray();
                                          

            List<Atright> allowedToEditFieldRights = await _rightsRepository.ListUserRelatedRights(userName,
                                                                                                   ObjectType.FolderField,
                                                                                                   ATRightAllowRight.EditFolderField,
                                                                                                   fieldObjectIds);

            // Collects the ObjectGuid of each returned right so that every requested field can be
            // checked against it.
            Guid[] allowedToEditFieldIds = allowedToEditFieldRights.Select(right => right.ObjectGuid).ToArray();

            // Every requested field needs its own right. If fields A and B are requested and a
            // right exists only for A, the check fails and the request is refused. An empty
            // ObjectId array passes, because All is true on an empty sequence.
            if (!fieldObjectIds.All(id => allowedToEditFieldIds.Contains(id)))
            {
                _logger.Error("User {UserName} is not allowed to edit folder fields",
                              userName);

                throw new ForbiddenAccessException($"User {userName} is not allowed to edit folder fields");
            }
        }


        // Check document fields
        string[] documentTemplateFieldNames = createWorkItemRequest.Documents.SelectMany(d => d.DocumentFields).Select(f => f.FieldName).ToArray();
        // Field names are gathered across all documents into one array; a name repeated in several
        // documents causes no harm because it is only used in a Contains test.
        if (documentTemplateFieldNames.Length != 0)
        {
            // Document field definitions are matched by FieldName alone, across all cabinet
            // definitions the repository returns, and are not restricted to the work item's
            // process.
            List<AtdocumentCabinetDef> documentFields = await _documentCabinetDefinitionRepository.ListAsync(documentDef => documentTemplateFieldNames.Contains(documentDef.FieldName));

            // The ObjectIds of the matched definitions become the objects whose edit right is
            // checked.
            Guid[] fieldObjectIds = documentFields.Select(f => f.ObjectId).ToArray();


            List<Atright> allowedToEditFieldRights = await _rightsRepository.ListUserRelatedRights(userName,
                                                                                                   ObjectType.DocumentField,
                                                                                                   ATRightAllowRight.EditDocField,
                                                                                                   fieldObjectIds);

            // Collects the ObjectGuid of each document field right for the all-fields check below.
            Guid[] allowedToEditDocumentFieldIds = allowedToEditFieldRights.Select(right => right.ObjectGuid).ToArray();

            // Same rule as for folder fields: every matched document field must have an edit
            // right, otherwise the whole creation is refused.
            if (!fieldObjectIds.All(id => allowedToEditDocumentFieldIds.Contains(id)))
            {
                _logger.Error("User {UserName} is not allowed to edit folder fields",
                              userName);

                throw new ForbiddenAccessException($"User {userName} is not allowed to edit folder fields");
            }
        }

        // Create work item
        AtworkItemReference workItemReference = await _workItemReferenceRepository.CreateWorkItemAsync(createWorkItemRequest,
                                                                                                        userName);

        // Uses the instance-based mapper, so the field list comes from the field instances on the
        // entity that the repository returns.
        return new Response<WorkItemListItemDTO>(MapAtWorkItemReferenceDTO(workItemReference),
                                                 true);

    }

    /// <summary>
    /// Clones the work item behind a reference. A missing reference gives BadRequest, a user
    /// without the clone right on the process gives Forbidden, and otherwise the repository clone
    /// is mapped and returned with OK.
    /// </summary>
    public async Task<CodeResponse<WorkItemListItemDTO>> CloneWorkItemAsync(CloneWorkItemRequest cloneWorkItemRequest, string userName)
    {
        WorkItemListItemDTO workItemListItem;

        // WorkItem is included because its ProcessId is needed to find the process whose rights
        // govern cloning.
        AtworkItemReference workItemReference = await _workItemReferenceRepository.FindAsync(wir => wir.WorkItemReferenceId == cloneWorkItemRequest.WorkItemReferenceId,
                                                                                             wir => wir.WorkItem);
        if (workItemReference is null)
        {
            _logger.Error("Work item with WorkItemReferenceId {WorkItemReferenceId} not found.",
                         cloneWorkItemRequest.WorkItemReferenceId);

            return new CodeResponse<WorkItemListItemDTO>(ResponseCode.BadRequest, $"Work item with WorkItemReferenceId {cloneWorkItemRequest.WorkItemReferenceId} not found.");
        }

        // load process
        AtprocessDefinition process = await _processRepository.FindAsync(p => p.ProcessId == workItemReference.WorkItem.ProcessId);

        // check wheter user has Clone right
        var rights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.Process, ATRightAllowRight.CloneWorkitems, process.ObjectId);

        if (rights.Count == 0)
        {
            _logger.Error("User {UserName} is not allowed to clone work items in process with ProcessId {ProcessId}.",
                         userName,
                         process.ProcessId);

            // Unlike CreateWorkItemAsync, a missing right here is reported as a Forbidden
            // response, not an exception.
            return new CodeResponse<WorkItemListItemDTO>(ResponseCode.Forbidden, $"User {userName} is not allowed to clone work items in process with ProcessId {process.ProcessId}.");
        }

        //Clone work item
        workItemListItem = MapAtWorkItemReferenceDTO(await _workItemReferenceRepository.CloneWorkItemAsync(cloneWorkItemRequest,
                                                                                                           userName,
                                                                                                           workItemReference));

        // The success response carries no message, only the mapped clone.
        return new CodeResponse<WorkItemListItemDTO>(ResponseCode.OK,
                                                     null,
                                                     workItemListItem);
    }

    /// <summary>
    /// Loads the reference with its work item, locks the work item for the user, then runs the work
    /// item's OnOpenWorkItem triggers. Any exception is logged and rethrown.
    /// </summary>
    public async Task<Response<string>> LockWorkItemAsync(int workItemReferenceId, string userName)
    {
        try
        {
            AtworkItemReference workItem = await _workItemReferenceRepository.FindAsync(wir => wir.WorkItemReferenceId == workItemReferenceId, wir => wir.WorkItem);

            // The lock is taken on the underlying WorkItemId, not on the reference ID the caller
            // passed in.
            string lockResult = await _workItemReferenceRepository.LockWorkItem(workItem.WorkItemId, userName);

            // A null or empty result is treated as "work item not found" and thrown, then logged
            // and rethrown by the catch below.
            if (string.IsNullOrEmpty(lockResult))
            {
                throw new InvalidOperationException("Failed to lock the work item, workItemId does not exist.");
            }

            // Only triggers for the OnOpenWorkItem hook are loaded. The loop below skips the
            // RunSqlQueryWithResultInFolderField and SendToEvent actions, so those never run on
            // lock.
            List<AteventTriggerDefinition> triggers = await _triggerDefinitionRepository.ListTriggerDefinitionsByWorkItemIdAsync(workItem.WorkItemId, ATTriggerHook.OnOpenWorkItem);

            //Send trigger if requred
            foreach (var trigger in triggers.Where(trigger => trigger.ActionId != (int)ATTriggerAction.RunSqlQueryWithResultInFolderField && trigger.ActionId != (int)ATTriggerAction.SendToEvent))
            {
                // GetKeyedService returns null when no processor is registered for the action.
                // That case falls through to the null-conditional call below and does nothing.
                ITriggerProcessor processor = _serviceProvider.GetKeyedService<ITriggerProcessor>((ATTriggerAction)trigger.ActionId);
                // Email processors have an overload that also takes the source user, source queue,
                // event ID and last action from the reference.
                if(processor is EmailTriggerProcessor emailProcessor)
                {
                    await emailProcessor.ProcessTrigger(trigger.TriggerAction,
                                                        workItem.WorkItemId,
                                                        workItem.SourceUser,
                                                        workItem.SourceQueueId,
                                                        workItem.EventId,   
                                                        workItem.LastAction);
                }else
                {
                    // The Boolean result of the trigger is not used here. Triggers run after the
                    // lock call has completed, so a trigger that throws still propagates out of
                    // this method through the catch.
                    await (processor?.ProcessTrigger(trigger.TriggerAction,
                                                    workItem.WorkItemId) ?? Task.CompletedTask);
                }
            }

            return new Response<string>(result: lockResult, success: true);
        }
        catch (Exception ex)
        {
            // A bare throw keeps the original stack trace after logging.
            _logger.Error(ex, "An error occurred while locking work item {WorkItemId} by user {UserName}.", workItemReferenceId, userName);
            throw;
        }
    }

    /// <summary>
    /// Unlocks by reference ID, then reloads the reference to find its WorkItemId and runs that
    /// work item's triggers. An empty unlock result is thrown as not found.
    /// </summary>
    public async Task<Response<string>> UnlockWorkItemAsync(int workItemReferenceId)
    {
        try
        {
            // Directly unlock the work item by calling the repository
            string unlockResult = await _workItemReferenceRepository.UnlockWorkItem(workItemReferenceId);

            if (string.IsNullOrEmpty(unlockResult))
            {
                throw new InvalidOperationException("Failed to unlock the work item, workItemId does not exist.");
            }

            // Loaded without including WorkItem, because only the reference's own columns are read
            // below.
            AtworkItemReference workItemReference = await _workItemReferenceRepository.FindAsync(wir => wir.WorkItemReferenceId == workItemReferenceId);

            // Called without a hook argument, unlike lock and forward, and the loop applies no
            // action filter, so whatever definitions this call returns are all processed.
            List<AteventTriggerDefinition> triggers = await _triggerDefinitionRepository.ListTriggerDefinitionsByWorkItemIdAsync(workItemReference.WorkItemId);

            foreach(var trigger in triggers)
            {
                // An unregistered action gives a null processor, which the null-conditional call
                // below skips.
                ITriggerProcessor processor = _serviceProvider.GetKeyedService<ITriggerProcessor>((ATTriggerAction)trigger.ActionId);
                if(processor is EmailTriggerProcessor emailProcessor)
                {
                    await emailProcessor.ProcessTrigger(trigger.TriggerAction,
                                                        workItemReference.WorkItemId,
                                                        workItemReference.SourceUser,
                                                        workItemReference.SourceQueueId,
                                                        workItemReference.EventId,
                                                        workItemReference.LastAction);
                } 
                else
                {
                    // The trigger result is ignored, as in LockWorkItemAsync.
                    await (processor?.ProcessTrigger(trigger.TriggerAction,
                                                   workItemReference.WorkItemId) ?? Task.CompletedTask); // Use workItemId 
                }
            }

            return new Response<string>(result: unlockResult, success: true);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "An error occurred while unlocking work item {WorkItemId}.", workItemReferenceId);
            throw;
        }
    }

    /// <summary>
    /// Delegates the check to the repository and only adds logging: NotFoundException is logged as
    /// a warning, other exceptions as errors, and both are rethrown unchanged.
    /// </summary>
    public async Task<bool> IsLockedForUserByWorkItemReferenceId(int workItemReferenceId, string userName)
    {
        try
        {
            return await _workItemReferenceRepository.IsLockedForUserByWorkItemReferenceId(workItemReferenceId, userName);
        }
        catch (NotFoundException notFoundEx)
        {
            _logger.Warning(notFoundEx, "Invalid work item reference ID {WorkItemId}.", workItemReferenceId);
            throw;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "An error occurred while checking if work item {WorkItemId} is locked by user {UserName}.", workItemReferenceId, userName);
            throw;
        }
    }

    /// <summary>
    /// Looks up the queue and its User or Queue event, then checks rights according to the event
    /// type. Next it runs the OnForwardWorkItem triggers, where a successful SQL-to-field or
    /// SendToEvent trigger ends the call early with the reloaded work item. Otherwise it forwards
    /// through the repository, removes any pending entry, and returns the forwarded reference.
    /// </summary>
    public async Task<CodeResponse<WorkItemListItemDTO>> ForwardWorkItemAsync(ForwardWorkItemRequest forwardWorkItemRequest, string userName)
    {
        //Find queue via the forwardWorkItemRequest.RelatedQueueId
        Atqueue queue = await _queueRepository.FindAsync(q => q.Id == forwardWorkItemRequest.RelatedQueueId);

        //find an event in which user clicked the button or wants to forward to next queue incase they use auto_dispatch.
        AteventDefinition clickedFromEvent = await _eventDefinitionRepository.FindAsync(atEvent => atEvent.EventId == queue.EventId && (atEvent.EventTypeId == (int)ATEventType.User || atEvent.EventTypeId == (int)ATEventType.Queue));

        //This should use the WorkItemReferenceId
        AtworkItemReference workItemReference = await _workItemReferenceRepository.FindAsync(wir => wir.WorkItemReferenceId == forwardWorkItemRequest.WorkItemReferenceId);

        // Casting to a nullable enum lets a missing event, meaning the queue's event is neither of
        // type User nor of type Queue, fall to the default branch without a rights check.
        switch((ATEventType?)clickedFromEvent?.EventTypeId)
        {
            // For a Queue event the button is found by the drop-down action name within the
            // related queue, and the user needs the ClickButton right on that button's ObjectId,
            // otherwise the result is Forbidden.
            case ATEventType.Queue:
                Atbutton button = await _buttonRepository.FindAsync(button => button.ButtonName == forwardWorkItemRequest.ActionFromDropDown &&
                                                                              button.Queue.Id == forwardWorkItemRequest.RelatedQueueId);
                //load rights
                List<Atright> buttonRights = await _rightsRepository.ListUserRelatedRights(userName,
                                                                                     ObjectType.Button,
                                                                                       ATRightAllowRight.ClickButton,
                                                                                       button.ObjectId);
                //check rights
                if (buttonRights.Count == 0)
                {
                    _logger.Error("User {UserName} is not allowed to click button {ButtonName}",
                                  userName,
                                  forwardWorkItemRequest.ActionFromDropDown);

                    return new CodeResponse<WorkItemListItemDTO>(ResponseCode.Forbidden,
                                                                $"User {userName} is not allowed to click button {forwardWorkItemRequest.ActionFromDropDown}");
                }
                break;
            // For a User event the reference must be assigned to this user. Names are compared
            // with ToLower, so "ABC" and "abc" match. An empty or null AssignedTo always fails and
            // gives Unauthorized.
            case ATEventType.User:
                if(string.IsNullOrEmpty(workItemReference.AssignedTo) || workItemReference.AssignedTo.ToLower() != userName.ToLower())
                {
                    _logger.Error("User {UserName} is not assigned to work item {WorkItemReferenceId}", userName, forwardWorkItemRequest.WorkItemReferenceId);
                    return new CodeResponse<WorkItemListItemDTO>(ResponseCode.Unauthorized, $"User {userName} is not assigned to work item {forwardWorkItemRequest.WorkItemReferenceId}");
                }
                break;
            default:
                //No rights checking for other event types the workitem will be forwarded regardless
                break;
        }


        //load & process triggers
        List<AteventTriggerDefinition> triggers = await _triggerDefinitionRepository.ListTriggerDefinitionsByWorkItemIdAsync(workItemReference.WorkItemId,
                                                                                                                             ATTriggerHook.OnForwardWorkItem);

        // Triggers run in list order, and most results do not change the flow. The first
        // RunSqlQueryWithResultInFolderField or SendToEvent trigger that reports success returns
        // right away: later triggers do not run and this method does not forward the item.
        foreach (var trigger in triggers)
        {
            // The same cast value serves both as the service key and for the early-return test
            // below.
            ATTriggerAction triggerAction = (ATTriggerAction)trigger.ActionId;
            ITriggerProcessor processor = _serviceProvider.GetKeyedService<ITriggerProcessor>(triggerAction);
            // Stays false when the processor is missing or reports failure, so such a trigger
            // never causes the early return.
            bool isTriggerProcessed = false;
            if(processor is EmailTriggerProcessor emailProcessor)
            {
               // Email processors get the reference's routing details, like in lock and unlock.
               isTriggerProcessed = await emailProcessor.ProcessTrigger(trigger.TriggerAction,
                                                    workItemReference.WorkItemId,
                                                   workItemReference.SourceUser,
                                                   workItemReference.SourceQueueId,
                                                   workItemReference.EventId,
                                                   workItemReference.LastAction);
            }else
            {

                // A missing processor gives Task.FromResult(false), so it counts as not processed
                // instead of throwing.
                isTriggerProcessed = await (processor?.ProcessTrigger(trigger.TriggerAction,
                                                                   workItemReference.WorkItemId) ?? Task.FromResult(false));
            }
            if (isTriggerProcessed)
            {
                // Only these two actions end the forward early. A successful email or other
                // trigger just lets the loop continue.
                if (triggerAction is ATTriggerAction.RunSqlQueryWithResultInFolderField or ATTriggerAction.SendToEvent)
                {
                    // The trigger will update work items, this easier to the the query again from database compararet to updating locally.
                    workItemReference = await _workItemReferenceRepository.FindAsync(wir => wir.WorkItemReferenceId == forwardWorkItemRequest.WorkItemReferenceId,
                                                                                     wir => wir.WorkItem);

                    // On this path the response is OK with the reloaded state, and the pending
                    // entry is not deleted.
                    var workItemDto = MapAtWorkItemReferenceDTO(workItemReference);

                    return new CodeResponse<WorkItemListItemDTO>(ResponseCode.OK, null, workItemDto);
                }

            }
        }

        //Move to queue
        AtworkItemReference forwardedWorkItemReference = await _workItemReferenceRepository.ForwardWorkItemAsync(forwardWorkItemRequest,
                                                                                                        userName);

        //Delete if Pending
        await _pendingWorkItemReferenceRepository.DeleteByWorkItemReferenceIdAsync(forwardWorkItemRequest.WorkItemReferenceId);

        //Return DTO
        WorkItemListItemDTO workItemListItem = MapAtWorkItemReferenceDTO(forwardedWorkItemReference);

        // Mapped with the instance-based overload, so the field list shows whatever field
        // instances are present on the entity the repository forward returned.
        return new CodeResponse<WorkItemListItemDTO>(ResponseCode.OK,
                                                     null,
                                                     workItemListItem);
    }

    /// <summary>
    /// Maps an AtworkItemReference entity to a WorkItemListItemDTO.
    /// </summary>
    /// <param name="workItemReference"> The AtworkItemReference entity to map.</param>
    /// <param name="fieldDefinitions"> The list of field definitions related to the work item.</param>
    /// <returns> A WorkItemListItemDTO containing the mapped data.</returns>
    private static WorkItemListItemDTO MapAtWorkItemReferenceDTO(AtworkItemReference workItemReference, List<AtfieldDefinition> fieldDefinitions)
    {
        // Builds one field entry per definition in the shared list and finds this work item's
        // instance in the collection that matches the definition's DataType. Unlike the other
        // overload, QueueName falls back to an empty string, and Date and Number values use
        // ToString under the current culture rather than a fixed format. SignedBy comes from the
        // first document, or is empty.
        return new WorkItemListItemDTO
        {
            WorkItemReferenceId = workItemReference.WorkItemReferenceId,
            WorkItemId = workItemReference.WorkItem.WorkItemId,
            QueueId = workItemReference.QueueId,
            QueueName = workItemReference.Queue?.Queue ?? string.Empty,
            LockedBy = workItemReference.WorkItem.LockedBy,
            Description = workItemReference.WorkItem.WorkItemName,
            Created = workItemReference.WorkItem.Created,
            Creator = workItemReference.WorkItem.Creator,
            SentBy = workItemReference.LastAction,
            AssignedTo = workItemReference.AssignedTo ?? string.Empty,
            SignedBy = workItemReference.WorkItem.Atdocuments?.FirstOrDefault()?.SignedBy ?? string.Empty,
            FieldList = fieldDefinitions.Select(fDefinition =>
            {
                // DataTypes other than Date, Number, String and Option give no instance ID. A
                // definition with no instance for this work item also gives null.
                int? fieldInstanceId = fDefinition.DataType switch
                {
                    FieldDataType.Date => fDefinition.AtfieldInstanceDates.FirstOrDefault(fid => fid.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldInstanceId,
                    FieldDataType.Number => fDefinition.AtfieldInstanceNumbers.FirstOrDefault(fin => fin.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldInstanceId,
                    FieldDataType.String => fDefinition.AtfieldInstanceStrings.FirstOrDefault(fid => fid.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldInstanceId,
                    FieldDataType.Option => fDefinition.AtfieldInstanceOptions.FirstOrDefault(fid => fid.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldInstanceId,
                    _ => null
                };

                // Looks up the same instance a second time to read its value. For a nullable value
                // with no content, ToString returns an empty string, so such an instance yields ""
                // instead of the initial value.
                string? fieldInstanceValue = fDefinition.DataType switch
                {
                    FieldDataType.Date => fDefinition.AtfieldInstanceDates.FirstOrDefault(fis => fis.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldValue.ToString(),
                    FieldDataType.Number => fDefinition.AtfieldInstanceNumbers.FirstOrDefault(fin => fin.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldValue.ToString(),
                    FieldDataType.String => fDefinition.AtfieldInstanceStrings.FirstOrDefault(fid => fid.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldValue.ToString(),
                    FieldDataType.Option => fDefinition.AtfieldInstanceOptions.FirstOrDefault(fid => fid.WorkItemId == workItemReference.WorkItem.WorkItemId)?.FieldValue.ToString(),
                    _ => null
                };

                // Only a missing instance uses the fallback: the definition's InitialValue for
                // non-Option types, or an empty string for Option. For example, a Number
                // definition with InitialValue "0" and no instance shows "0".
                return new WorkItemFieldListDTO
                {
                    FieldId = fDefinition.FieldId,
                    FieldInstanceId = fieldInstanceId,
                    FieldProcessId = fDefinition.ProcessId,
                    DataType = fDefinition.DataType,
                    FieldName = fDefinition.FieldName,
                    FieldValue = fieldInstanceValue ?? (fDefinition.DataType != FieldDataType.Option ? fDefinition.InitialValue : string.Empty)
                };
            }).ToArray()
        };
    }

    /// <summary>
    /// Maps an AtworkItemReference entity to a WorkItemListItemDTO.
    /// </summary>
    /// <param name="workItemReference"> The AtworkItemReference entity to map.</param>
    /// <returns> A WorkItemListItemDTO containing the mapped data.</returns>
    private static WorkItemListItemDTO MapAtWorkItemReferenceDTO(AtworkItemReference workItemReference)
    {
        // Builds the field list from instances attached to the work item itself, not from
        // definitions, so only fields with a stored instance appear. Instances whose Field is not
        // loaded, or whose Field has Display set to false, are left out. Option instances are not
        // included, and the order is numbers, then strings, then dates.
        return new WorkItemListItemDTO
        {
            WorkItemReferenceId = workItemReference.WorkItemReferenceId,
            WorkItemId = workItemReference.WorkItem.WorkItemId,
            QueueId = workItemReference.QueueId,
            QueueName = workItemReference.Queue?.Queue,
            LockedBy = workItemReference.WorkItem.LockedBy,
            Description = workItemReference.WorkItem.WorkItemName,
            Created = workItemReference.WorkItem.Created,
            Creator = workItemReference.WorkItem.Creator,
            SentBy = workItemReference.LastAction,
            AssignedTo = workItemReference.AssignedTo??string.Empty,
            SignedBy = workItemReference.WorkItem.Atdocuments?.FirstOrDefault()?.SignedBy ?? string.Empty,
            FieldList = workItemReference.WorkItem switch
            {
                null   => [],
                not null => [..workItemReference.WorkItem.AtfieldInstanceNumbers.Where(fInstance => fInstance.Field != null && fInstance.Field.Display)
                                               .Select(fiNumber => new WorkItemFieldListDTO
                                                {
                                                    FieldId = fiNumber.FieldId,
                                                    FieldInstanceId = fiNumber.FieldInstanceId,
                                                    FieldProcessId = fiNumber.Field.ProcessId,
                                                    DataType = fiNumber.Field.DataType,
                                                    FieldName = fiNumber.Field.FieldName,
                                                    FieldValue = fiNumber.FieldValue.Value.ToString("G29", CultureInfo.InvariantCulture),
                                                })
                                               .Union(workItemReference.WorkItem.AtfieldInstanceStrings.Where(fInstance => fInstance.Field != null && fInstance.Field.Display)
                                                                       .Select(fiString => new WorkItemFieldListDTO
                                                                        {
                                                                            FieldId = fiString.FieldId,
                                                                            FieldInstanceId = fiString.FieldInstanceId,
                                                                            FieldProcessId = fiString.Field.ProcessId,
                                                                            FieldValue = fiString.FieldValue,
                                                                            DataType = fiString.Field.DataType,
                                                                            FieldName = fiString.Field.FieldName,
                                                                        }))
                                               .Union(workItemReference.WorkItem.AtfieldInstanceDates.Where(fInstance => fInstance.Field != null && fInstance.Field.Display)
                                                                       .Select(fiDate => new WorkItemFieldListDTO
                                                                        {
                                                                            FieldId = fiDate.FieldId,
                                                                            FieldInstanceId = fiDate.FieldInstanceId,
                                                                            FieldProcessId = fiDate.Field.ProcessId,
                                                                            FieldValue = fiDate.FieldValue.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                                                                            DataType = fiDate.Field.DataType,
                                                                            FieldName = fiDate.Field.FieldName,
                                                                        }))
                                               
                                ]
            }
        };
    }

    /// <summary>
    /// Loads the reference with its work item, sets the new name on the work item, and saves
    /// through the reference repository. It returns the name that is now on the entity. Any
    /// exception is logged with the reference ID and rethrown.
    /// </summary>
    public async Task<Response<string>> RenameWorkItemAsync(string newName, int workitemRefId)
    {
        try
        {
            var workItemRef = await _workItemReferenceRepository.FindAsync(wReference => wReference.WorkItemReferenceId == workitemRefId, wRef => wRef.WorkItem);
            // The name is changed on the loaded WorkItem navigation, so the change is saved only
            // if the repository's UpdateAsync persists the related work item together with the
            // reference.
            workItemRef.WorkItem.WorkItemName = newName;
            await _workItemReferenceRepository.UpdateAsync(workItemRef);
            return new Response<string>(workItemRef.WorkItem.WorkItemName, true);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "An error occurred while renaming work item {WorkItemId}.", workitemRefId);
            throw;
        }
    }

    /// <summary>
    /// Deletes by work item IDs, not by reference IDs, and passes the cancellation token through.
    /// The repository's returned count goes into the success message.
    /// </summary>
    public async Task<Response<string>> DeleteWorkItemsAsync(IEnumerable<int> workItemIds, CancellationToken ct = default)
    {
        try
        {
            var deleted = await _workItemReferenceRepository.DeleteWorkItemsAsync(workItemIds, ct);

            return new Response<string>($"Deleted {deleted} ATWorkItem rows (and related data).", true);

        }
        catch (Exception ex)
        {
            // The IDs are joined with commas into the log entry so that the failing batch can be
            // identified; the exception is then rethrown.
            _logger.Error(ex, "DeleteWorkItemsAsync failed for ids: {Ids}", string.Join(",", workItemIds));
            throw;
        }
    }
}
