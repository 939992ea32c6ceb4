/*
 * Lists the buttons for a queue and marks which ones the user may click, choosing the rule from
 * the queue's event type. For queue-type events, each button is marked from access rights fetched
 * together with the buttons. For user-type events, the user must be the assignee of the requested
 * work item, and then every button of the queue is marked allowed. A missing queue or event gives
 * NotFound, and a missing assignment gives Unauthorized.
 */
using Serilog;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;

namespace DORBENO.Services;

public class ButtonService : IButtonService
{
    private readonly IButtonRepository _buttonRepository;
    private readonly IEventDefinitionRepository _eventDefinitionRepository;
    private readonly IWorkItemReferenceRepository _workItemReferenceRepository;
    private readonly IQueueRepository _queueRepository;
    private readonly ILogger _logger;
    
    public ButtonService(
        IButtonRepository buttonRepository,
        IEventDefinitionRepository eventDefinitionRepository,
        IWorkItemReferenceRepository workItemReferenceRepository,
        IQueueRepository queueRepository,
        ILogger logger)
    {
        _buttonRepository = buttonRepository;
        _eventDefinitionRepository = eventDefinitionRepository;
        _workItemReferenceRepository = workItemReferenceRepository;
        _queueRepository = queueRepository;
        _logger = logger;
    }
    
    /// <summary>
    /// The steps run in this order because the queue supplies the EventId that selects the event
    /// definition, and that definition's type picks which branch runs.
    /// </summary>
    public async Task<CodeResponse<List<ButtonListItemDTO>>> ListButtons(ButtonRequest buttonRequest)
    {
        _logger.Information("Starting ListButtons for User {UserName}", buttonRequest.UserName);
        var queue = await _queueRepository.FindAsync(atQueue => atQueue.Id == buttonRequest.QueueId);
        if (queue == null)
        {
            _logger.Error("No queue found matching the QueueId {QueueId}", buttonRequest.QueueId);
            return new CodeResponse<List<ButtonListItemDTO>>(ResponseCode.NotFound,
                $"No queue found matching the QueueId {buttonRequest.QueueId}");
        }
        
        // Only User and Queue event types match, so a queue whose event has any other type is
        // reported as not found.
        var eventDefinition = await _eventDefinitionRepository.FindAsync(atEvent => 
                atEvent.EventId == queue.EventId && (atEvent.EventTypeId == (int)ATEventType.User || atEvent.EventTypeId == (int)ATEventType.Queue), 
            atEvent => atEvent.AtinboxEvents);
        if(eventDefinition == null)
        {
            _logger.Information("No event found matching the EventId {EventId}", queue.EventId);
            return new CodeResponse<List<ButtonListItemDTO>>(ResponseCode.NotFound, 
                $"No event found matching the EventId {queue.EventId}");
        }
        
        if (eventDefinition.EventTypeId == (int)ATEventType.Queue)
        {
            // GetButtonsAndRights returns buttons and rights as one tuple. A button is marked
            // allowed when any right has the button's ObjectId as its ObjectGuid and grants
            // ClickButton; a button with no such right is still listed but marked false.
            var allowedButtons = await _buttonRepository.GetButtonsAndRights(buttonRequest);
            
            var buttonListItems = allowedButtons.buttons.Select(button => new ButtonListItemDTO(button.ButtonName, button.ButtonValue, 
                allowedButtons.acRights.Any(r => r.ObjectGuid == button.ObjectId && r.AllowRights == (int)ATRightAllowRight.ClickButton), 
                button.ButtonIndex)).ToList();
        
            return new CodeResponse<List<ButtonListItemDTO>>(ResponseCode.OK, data: buttonListItems);
        }
        
        
        // Reached only for User-type events. The assignee check compares lower-cased names, so
        // "Alice" matches "alice", and an empty AssignedTo never matches.
        var workItemReference = await _workItemReferenceRepository.FindAsync(atWorkItemReference =>
            atWorkItemReference.WorkItemReferenceId == buttonRequest.WorkItemReferenceId &&
            !string.IsNullOrEmpty(atWorkItemReference.AssignedTo) &&
            atWorkItemReference.AssignedTo.ToLower() == buttonRequest.UserName.ToLower());
        
        if (workItemReference == null)
        {
            _logger.Information("No work item reference found for User {UserName} " + "with WorkItemReferenceId {WorkItemReferenceId}",
                buttonRequest.UserName, buttonRequest.WorkItemReferenceId);
            return new CodeResponse<List<ButtonListItemDTO>>(ResponseCode.Unauthorized,
                $"User {buttonRequest.UserName} is not assigned to work item {buttonRequest.WorkItemReferenceId}");
        }
        
        // Being the assignee is enough here: every button of the queue is returned, each marked
        // allowed.
        var buttons = await _buttonRepository.ListAsync(atButton => atButton.Queue.Id == buttonRequest.QueueId);
        
        var response = buttons.Select(button => new ButtonListItemDTO(button.ButtonName, button.ButtonValue, true, button.ButtonIndex)).ToList();
        
        return new CodeResponse<List<ButtonListItemDTO>>(ResponseCode.OK, data: response);
    }
}
