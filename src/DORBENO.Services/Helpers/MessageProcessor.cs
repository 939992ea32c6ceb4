/*
 * Expands double-brace placeholders in a message template with details about one work item: its
 * queue reference, related users, process, event, custom fields, exception note and system URLs.
 * ProcessMessage first fills values carried on the incoming MessageModel. Only if a
 * database-backed placeholder is present does it run a fixed chain of async passes; each pass
 * checks for its own placeholders, loads a small model through the injected repositories and
 * rewrites the text. Every pass reads and writes messageModel.Message, so the caller's model is
 * changed in place and each pass sees the previous pass's output. Most absent values are rendered
 * as the "No data" text instead of being left empty.
 */
using System.Net.WebSockets;
using DORBENO.Core.Constants;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.TemplateModels;
using DORBENO.DatabaseAccess;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Threading.Tasks;

namespace DORBENO.Services.Helpers;

/// <summary>
/// Holds no state beyond the readonly repositories, so one instance can serve many messages; each
/// call still mutates the MessageModel passed to it.
/// </summary>
public class MessageProcessor : IMessageProcessor
{
    private readonly ISystemParameterRepository _systemParameterRepository;
    private readonly IWorkItemReferenceRepository _workItemReferenceRepository;
    private readonly IExceptionNoteRepository _exceptionNoteRepository;
    private readonly IUserRepository _userRepository;
    private readonly IUserPropertyRepository _userPropertyRepository;
    private readonly IEventDefinitionRepository _eventDefinitionRepository;
    private readonly IEventTypeRepository _eventTypeRepository;
    private readonly IProcessRepository _processRepository;
    private readonly IFieldDefinitionRepository _fieldDefinitionRepository;
    private readonly IFieldInstanceStringRepository _fieldInstanceStringRepository;
    private readonly IFieldInstanceOptionRepository _fieldInstanceOptionRepository;
    /// <summary>
    /// Fallback text written in place of a missing, null or default value; the Get*Value switches
    /// also return it for any variable name they do not recognise.
    /// </summary>
    private const string noDataMessage = "No data";
    /// <summary>
    /// Only stores the injected repositories; no query runs until ProcessMessage is called.
    /// </summary>
    public MessageProcessor(
       ISystemParameterRepository systemParameterRepository,
        IWorkItemReferenceRepository workItemReferenceRepository,
        IExceptionNoteRepository exceptionNoteRepository,
        IUserRepository userRepository,
        IUserPropertyRepository userPropertyRepository,
        IEventDefinitionRepository eventDefinitionRepository,
        IEventTypeRepository eventTypeRepository,
        IProcessRepository processRepository,
        IFieldDefinitionRepository fieldDefinitionRepository,
        IFieldInstanceStringRepository fieldInstanceStringRepository,
        IFieldInstanceOptionRepository fieldInstanceOptionRepository)
    {
        _systemParameterRepository = systemParameterRepository;
        _workItemReferenceRepository = workItemReferenceRepository;
        _exceptionNoteRepository = exceptionNoteRepository;
        _userRepository = userRepository;
        _userPropertyRepository = userPropertyRepository;
        _eventDefinitionRepository = eventDefinitionRepository;
        _eventTypeRepository = eventTypeRepository;
        _processRepository = processRepository;
        _fieldDefinitionRepository = fieldDefinitionRepository;
        _fieldInstanceStringRepository = fieldInstanceStringRepository;
        _fieldInstanceOptionRepository = fieldInstanceOptionRepository;
    }

    /// <summary>
    /// A null or empty message is returned unchanged. The database passes run in a fixed order, and
    /// each result is stored back before the next pass starts. Because a pass scans the output of
    /// earlier passes, text inserted earlier (for example a work item name or a custom field value)
    /// is also searched for later placeholders.
    /// </summary>
    public async Task<string> ProcessMessage(MessageModel messageModel)
    {
        if (string.IsNullOrEmpty(messageModel.Message))
            return messageModel.Message;

        // Runs before the gate, so placeholders filled from the model alone are replaced even when
        // no database pass is needed.
        messageModel.Message = ReplaceWorkItemVariables(messageModel);

        // Cheap gate: when no database-backed placeholder appears, no repository is queried at
        // all.
        if (NeedsDatabaseReplacement(messageModel.Message))
        {
            messageModel.Message = await ReplaceWorkItemDataVariables(messageModel);
            messageModel.Message = await ReplaceWorkItemReferenceVariables(messageModel);
            messageModel.Message = await ReplaceUserVariables(messageModel);
            messageModel.Message = await ReplaceUserPropertyVariables(messageModel);
            messageModel.Message = await ReplaceProcessVariables(messageModel);
            messageModel.Message = await ReplaceEventVariables(messageModel);
            messageModel.Message = await ReplaceCustomFieldVariables(messageModel);
            messageModel.Message = await ReplaceExceptionNoteVariables(messageModel);
            messageModel.Message = await ReplaceUrlVariables(messageModel);
        }

        return messageModel.Message;
    }

    /// <summary>
    /// Returns true when any placeholder of a database-backed group appears, or when the custom
    /// field marker "{{@" does. string.Contains is case-sensitive here, so a placeholder must use
    /// exactly the casing stored in PDVariables.
    /// </summary>
    private bool NeedsDatabaseReplacement(string message)
    {
        return PDVariables.WorkItemDataVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.WorkItemReferenceVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.UserVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.UserPropertyVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.ProcessDefinitionVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.EventDefinitionVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.ExceptionVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        PDVariables.UrlVariables.Any(v => message.Contains("{{" + v + "}}")) ||
        message.Contains("{{@");
    }

    /// <summary>
    /// Builds values from fields already on the MessageModel, so no query is needed. An empty
    /// SourceUser or LastAction becomes "No data", while WorkItemId and EventId are always written
    /// as numbers.
    /// </summary>
    private string ReplaceWorkItemVariables(MessageModel messageModel)
    {
        var replacements = new Dictionary<string, string>
           {
               { "workitemid", messageModel.WorkItemId.ToString() },
               { "sourceuser", !string.IsNullOrEmpty(messageModel.SourceUser) ? messageModel.SourceUser : noDataMessage },
               { "eventid", messageModel.EventId.ToString() },
               { "lastaction", !string.IsNullOrEmpty(messageModel.LastAction) ? messageModel.LastAction : noDataMessage }
           };

        // A queue id of 0 or less is treated as unset. For example, SourceQueueId 0 renders "No
        // data" and 12 renders "12".
        if (messageModel.SourceQueueId > 0)
            replacements.Add("sourcequeueid", messageModel.SourceQueueId.ToString());
        else
            replacements.Add("sourcequeueid", noDataMessage);

        foreach (var replacement in replacements)
        {
            // A key is substituted only if PDVariables.WorkItemVariables lists it, compared
            // ignoring case. The placeholder in the text must be lowercase, for example
            // "{{workitemid}}", because the search text is built from the lowercased key and
            // Replace is case-sensitive.
            if (PDVariables.WorkItemVariables.Any(v => string.Equals(v, replacement.Key, StringComparison.OrdinalIgnoreCase)))
            {
                messageModel.Message = messageModel.Message.Replace("{{" + replacement.Key.ToLower() + "}}", replacement.Value);
            }
        }

        return messageModel.Message;
    }

    /// <summary>
    /// Loads URL system parameters only when one of their placeholders appears. If no parameters
    /// are stored, the URL placeholders stay in the message as written instead of becoming "No
    /// data".
    /// </summary>
    private async Task<string> ReplaceUrlVariables(MessageModel messageModel)
    {
        if (!PDVariables.UrlVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var urlParameters = await GetUrlParameters();

        if (urlParameters != null && urlParameters.Count > 0)
        {
            messageModel.Message = ReplaceUrlParameterValues(messageModel.Message, urlParameters);
        }

        return messageModel.Message;
    }
    private async Task<Dictionary<string, string>> GetUrlParameters()
    {
        // Matches stored parameters by lowercased name against the UrlVariables list; the keys in
        // the resulting dictionary are those lowercased names.
        var parameters = await _systemParameterRepository.ListAsync(p => PDVariables.UrlVariables.Contains(p.ParamName.ToLower()));

        var result = new Dictionary<string, string>();
        foreach (var param in parameters)
        {
            result.Add(param.ParamName.ToLower(), param.ParamValue);
        }
        return result;
    }

    /// <summary>
    /// Replaces each known URL variable that occurs in the message; one that occurs but has no
    /// loaded parameter becomes "No data".
    /// </summary>
    private string ReplaceUrlParameterValues(string message, Dictionary<string, string> parameters)
    {
        foreach (var variable in PDVariables.UrlVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetUrlParameterValue(variable, parameters);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    /// <summary>
    /// Only rapidurl and supportemailaddress resolve to stored values. Any other URL variable name
    /// renders "No data" even when a parameter for it was loaded.
    /// </summary>
    private string GetUrlParameterValue(string variable, Dictionary<string, string> parameters)
    {
        switch (variable.ToLower())
        {
            case "rapidurl":
                return parameters.TryGetValue(variable, out var rapidUrl) ? rapidUrl : noDataMessage;
            case "supportemailaddress":
                return parameters.TryGetValue(variable, out var supportEmail) ? supportEmail : noDataMessage;
            default:
                return noDataMessage;
        }
    }


    /// <summary>
    /// Unlike the other database passes, this one always substitutes. When no note is found, a
    /// fallback model whose note is "No data" is used, so exception placeholders never remain in
    /// the output.
    /// </summary>
    private async Task<string> ReplaceExceptionNoteVariables(MessageModel messageModel)
    {
        if (!PDVariables.ExceptionVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var exceptionData = await GetExceptionNoteModelFromDb(messageModel.WorkItemId);
        messageModel.Message = ReplaceExceptionNoteDataValues(messageModel.Message, exceptionData ?? new ExceptionNoteModel()
        {
            ExceptionNote = noDataMessage
        });

        return messageModel.Message;
    }

    /// <summary>
    /// Two-step lookup: first the work item reference by WorkItemId, then the exception note by
    /// that reference's id. If either record is absent the method returns null, and only
    /// ExceptionReason is carried into the model.
    /// </summary>
    private async Task<ExceptionNoteModel?> GetExceptionNoteModelFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
               wir => wir.WorkItemId == workItemId);

        if (workItemReference == null)
            return null;

        var exceptionData = await _exceptionNoteRepository.FindAsync(
             en => en.WorkItemReferenceId == workItemReference.WorkItemReferenceId);

        if (exceptionData != null)
        {
            return new ExceptionNoteModel
            {
                ExceptionNote = exceptionData.ExceptionReason
            };
        }
        return null;
    }

    private string ReplaceExceptionNoteDataValues(string message, ExceptionNoteModel exceptionNoteData)
    {
        foreach (var variable in PDVariables.ExceptionVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetExceptionNoteDataValue(variable, exceptionNoteData);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    /// <summary>
    /// Only "exceptionnote" maps to a value; a null note also becomes "No data".
    /// </summary>
    private string GetExceptionNoteDataValue(string variable, ExceptionNoteModel exceptionNoteData)
    {
        return variable.ToLower() switch
        {
            "exceptionnote" => exceptionNoteData.ExceptionNote ?? noDataMessage,
            _ => noDataMessage
        };
    }


    /// <summary>
    /// Work item fields are read through the reference's WorkItem. If the reference or its work
    /// item is absent, the placeholders stay in the message unchanged.
    /// </summary>
    private async Task<string> ReplaceWorkItemDataVariables(MessageModel messageModel)
    {
        if (!PDVariables.WorkItemDataVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var workItemData = await GetWorkItemDataFromDb(messageModel.WorkItemId);

        if (workItemData != null)
        { 
            messageModel.Message = ReplaceWorkItemDataValues(messageModel.Message, workItemData); 
        }

        return messageModel.Message;
    }

    private async Task<WorkItemDataModel?> GetWorkItemDataFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
               wir => wir.WorkItemId == workItemId,
               wir => wir.WorkItem);

        // The null-conditional covers both an absent reference and a reference with no attached
        // work item.
        var workItem = workItemReference?.WorkItem;

        if (workItem != null)
        {
            return new WorkItemDataModel
            {
                Created = workItem.Created,
                Creator = workItem.Creator,
                LockedBy = workItem.LockedBy,
                Priority = workItem.Priority,
                WorkItemName = workItem.WorkItemName,
                ProcessId = workItem.ProcessId
            };
        }
        return null;
    }

    private string ReplaceWorkItemDataValues(string message, WorkItemDataModel workItemData)
    {
        foreach (var variable in PDVariables.WorkItemDataVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetWorkItemDataValue(variable, workItemData);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    /// <summary>
    /// Created is written in the round-trip "o" format, and an unset Created (DateTime default)
    /// renders "No data". Priority and ProcessId are printed with ToString and have no "No data"
    /// fallback.
    /// </summary>
    private string GetWorkItemDataValue(string variable, WorkItemDataModel workItemData)
    {
        return variable.ToLower() switch
        {
            "created" => workItemData.Created != default ? workItemData.Created.ToString("o") : noDataMessage,
            "creator" => workItemData.Creator ?? noDataMessage,
            "lockedby" => workItemData.LockedBy ?? noDataMessage,
            "priority" => workItemData.Priority.ToString(),
            "workitemname" => workItemData.WorkItemName ?? noDataMessage,
            "processid" => workItemData.ProcessId.ToString(),
            _ => noDataMessage
        };
    }

    /// <summary>
    /// Reference values are looked up by WorkItemId; the message's KnownQueueId is passed along so
    /// it can take precedence for the queue placeholder.
    /// </summary>
    private async Task<string> ReplaceWorkItemReferenceVariables(MessageModel messageModel)
    {
        if (!PDVariables.WorkItemReferenceVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        // An absent reference leaves every reference placeholder in place, including queueid, even
        // when KnownQueueId is set.
        var workItemReference = await GetWorkItemReferenceFromDb(messageModel.WorkItemId);

        if (workItemReference != null)
        {
            messageModel.Message = ReplaceWorkItemReferenceValues(messageModel.Message, workItemReference, messageModel.KnownQueueId);
        }

        return messageModel.Message;
    }

    /// <summary>
    /// Copies the reference entity into a model that holds only strings. Unset nullable dates and
    /// queue id stay null rather than empty, so the later ?? fallbacks turn them into "No data".
    /// </summary>
    private async Task<WorkItemReference?> GetWorkItemReferenceFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
            wir => wir.WorkItemId == workItemId);

        if (workItemReference != null)
        {

            WorkItemReference info = new WorkItemReference();

            info.WorkItemReferenceID = workItemReference.WorkItemReferenceId.ToString();
            info.ArrivalDate = workItemReference.ArrivalDate?.ToString();

            info.AssignedTo = workItemReference.AssignedTo;
            info.ExpirationTime = workItemReference.ExpirationTime?.ToString();
            info.Expired = workItemReference.Expired.ToString();
            info.QueueId = workItemReference.QueueId?.ToString();
            info.LastAction = workItemReference.LastAction;
            info.Status = workItemReference.Status.ToString();

            return info;
        }
        return null;
    }

    private string ReplaceWorkItemReferenceValues(string message, WorkItemReference reference, int? knownQueueId = null)
    {
        foreach (var variable in PDVariables.WorkItemReferenceVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value;
                // Exact comparison with "queueid": when the caller already knows the queue, for
                // example KnownQueueId 7, the placeholder renders "7" even if the stored reference
                // has a different or null queue.
                if (variable == "queueid" && knownQueueId.HasValue)
                {
                    value = knownQueueId.ToString();
                }
                else
                {
                    value = GetWorkItemReferenceValue(variable, reference);
                }
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    private string GetWorkItemReferenceValue(string variable, WorkItemReference reference)
    {
        switch (variable.ToLower())
        {
            case "workitemreferenceid":
                return reference.WorkItemReferenceID ?? noDataMessage;
            case "arrivaldate":
                return reference.ArrivalDate ?? noDataMessage;
            case "assignedto":
                return reference.AssignedTo ?? noDataMessage;
            case "expirationtime":
                return reference.ExpirationTime ?? noDataMessage;
            case "expired":
                return reference.Expired ?? noDataMessage;
            case "queueid":
                return reference.QueueId ?? noDataMessage;
            // LastAction carries the user name before the first colon. For example,
            // "user1:Approved" gives "user1". With no colon, or a colon at index 0, the whole text
            // is returned.
            case "lastactionuser":
                var lastAction = reference.LastAction;
                if (lastAction == null) return noDataMessage;
                var colonIndex = lastAction.IndexOf(':');
                return colonIndex > 0 ? lastAction.Substring(0, colonIndex) : lastAction; 
            case "status":
                return reference.Status ?? noDataMessage;
            default:
                return noDataMessage;
        }
    }

    /// <summary>
    /// Resolves display names for the creator, the source user and the last-action user; the
    /// placeholders are left untouched when the work item cannot be found.
    /// </summary>
    private async Task<string> ReplaceUserVariables(MessageModel messageModel)
    {
        if (!PDVariables.UserVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var userModel = await GetUserDataFromDb(messageModel.WorkItemId);

        if (userModel != null)
        {
            messageModel.Message = ReplaceUserValues(messageModel.Message, userModel);
        }

        return messageModel.Message;
    }

    private async Task<UserTemplateModel?> GetUserDataFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
            wir => wir.WorkItemId == workItemId,
            wir => wir.WorkItem);

        var workItem = workItemReference?.WorkItem;
        if (workItem != null)
        {
            // Each user is looked up separately by exact UserName. An unknown user yields "No
            // data" for that one display name only.
            var creatorUser = await _userRepository.FindAsync(u => u.UserName == workItem.Creator);
            var sourceUser = await _userRepository.FindAsync(u => u.UserName == workItemReference.SourceUser);
            // The last-action user name is the text before the first colon, or the whole
            // LastAction when it has no colon. For example, "user1:Approved" looks up "user1".
            var lastActionUser = workItemReference.LastAction != null ?
                await _userRepository.FindAsync(u => u.UserName == workItemReference.LastAction.Substring(0, workItemReference.LastAction.Contains(':') ? workItemReference.LastAction.IndexOf(':') : workItemReference.LastAction.Length)) : null;

            return new UserTemplateModel
            {
                CreatorDisplayName = creatorUser != null ? creatorUser.DisplayName : noDataMessage,
                SourceUserDisplayName = sourceUser != null ? sourceUser.DisplayName : noDataMessage,
                LastActionUserDisplayName = lastActionUser != null ? lastActionUser.DisplayName : noDataMessage
            };
        }
        return null;
    }

    private string ReplaceUserValues(string message, UserTemplateModel userModel)
    {
        foreach (var variable in PDVariables.UserVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetUserValue(variable, userModel);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    private string GetUserValue(string variable, UserTemplateModel userModel)
    {
        return variable.ToLower() switch
        {
            "sourceuserdisplayname" => userModel.SourceUserDisplayName ?? noDataMessage,
            "lastactionuserdisplayname" => userModel.LastActionUserDisplayName ?? noDataMessage,
            "creatordisplayname" => userModel.CreatorDisplayName ?? noDataMessage,
            _ => noDataMessage
        };
    }

    /// <summary>
    /// Same lookup shape as the user pass, but for each of the three users it reads the property
    /// named "Email" from the user property repository.
    /// </summary>
    private async Task<string> ReplaceUserPropertyVariables(MessageModel messageModel)
    {
        if (!PDVariables.UserPropertyVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var userPropertyModel = await GetUserPropertyDataFromDb(messageModel.WorkItemId);

        if (userPropertyModel != null)
        {
            messageModel.Message = ReplaceUserPropertyValues(messageModel.Message, userPropertyModel);
        }

        return messageModel.Message;
    }

    private async Task<UserPropertyModel?> GetUserPropertyDataFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
            wir => wir.WorkItemId == workItemId,
            wir => wir.WorkItem);

        var workItem = workItemReference?.WorkItem;
        if (workItem != null)
        {
            var creatorEmail = await _userPropertyRepository.FindAsync(
                up => up.UserName == workItem.Creator && up.PropertyName == "Email");

            var sourceUserEmail = await _userPropertyRepository.FindAsync(
                up => up.UserName == workItemReference.SourceUser && up.PropertyName == "Email");

            // Uses the same colon split as GetUserDataFromDb, so the email and the display name
            // refer to the same last-action user.
            var lastActionUserEmail = workItemReference.LastAction != null ?
                await _userPropertyRepository.FindAsync(
                    up => up.UserName == workItemReference.LastAction.Substring(0, workItemReference.LastAction.Contains(':') ? workItemReference.LastAction.IndexOf(':') : workItemReference.LastAction.Length) && up.PropertyName == "Email") : null;

            return new UserPropertyModel
            {
                CreatorEmail = creatorEmail != null ? creatorEmail.PropertyValue : noDataMessage,
                SourceUserEmail = sourceUserEmail != null ? sourceUserEmail.PropertyValue : noDataMessage,
                LastActionUserEmail = lastActionUserEmail != null ? lastActionUserEmail.PropertyValue : noDataMessage
            };
        }
        return null;
    }

    private string ReplaceUserPropertyValues(string message, UserPropertyModel userPropertyModel)
    {
        foreach (var variable in PDVariables.UserPropertyVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetUserPropertyValue(variable, userPropertyModel);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    private string GetUserPropertyValue(string variable, UserPropertyModel userPropertyModel)
    {
        return variable.ToLower() switch
        {
            "sourceuseremail" => userPropertyModel.SourceUserEmail ?? noDataMessage,
            "lastactionuseremail" => userPropertyModel.LastActionUserEmail ?? noDataMessage,
            "creatoremail" => userPropertyModel.CreatorEmail ?? noDataMessage,
            _ => noDataMessage
        };
    }

    /// <summary>
    /// Process placeholders stay unreplaced when any link in the lookup chain is absent.
    /// </summary>
    private async Task<string> ReplaceProcessVariables(MessageModel messageModel)
    {
        if (!PDVariables.ProcessDefinitionVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var processModel = await GetProcessDataFromDb(messageModel.WorkItemId);

        if (processModel != null)
        {
            messageModel.Message = ReplaceProcessValues(messageModel.Message, processModel);
        }

        return messageModel.Message;
    }
    /// <summary>
    /// Follows the work item reference, then the event definition by the reference's EventId, then
    /// the process by the event's ProcessId. The process is found through the event definition, not
    /// through the work item's own ProcessId. A break at any step returns null.
    /// </summary>
    private async Task<ProcessModel> GetProcessDataFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
            wir => wir.WorkItemId == workItemId);

        if (workItemReference == null)
            return null;

        var eventDefinition = await _eventDefinitionRepository.FindAsync(
               ed => ed.EventId == workItemReference.EventId);

        if (eventDefinition == null)
            return null;

        var processDefinition = await _processRepository.FindAsync(
            pd => pd.ProcessId == eventDefinition.ProcessId);

        if (processDefinition != null)
        {
            return new ProcessModel
            {
                ProcessName = processDefinition.ProcessName,
                ProcessVersion = processDefinition.ProcessVersion.ToString()
            };
        }
        return null;
    }

    private string ReplaceProcessValues(string message, ProcessModel processModel)
    {
        foreach (var variable in PDVariables.ProcessDefinitionVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetProcessValue(variable, processModel);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    private string GetProcessValue(string variable, ProcessModel processModel)
    {
        return variable.ToLower() switch
        {
            "processname" => processModel.ProcessName ?? noDataMessage,
            "processversion" => processModel.ProcessVersion ?? noDataMessage,
            _ => noDataMessage
        };
    }

    private async Task<string> ReplaceEventVariables(MessageModel messageModel)
    {
        if (!PDVariables.EventDefinitionVariables.Any(v => messageModel.Message.Contains("{{" + v + "}}")))
            return messageModel.Message;

        var eventMessageModel = await GetEventDataFromDb(messageModel.WorkItemId);

        if (eventMessageModel != null)
        {
            messageModel.Message = ReplaceEventValues(messageModel.Message, eventMessageModel);
        }

        return messageModel.Message;
    }

    /// <summary>
    /// Follows the work item reference, then the event definition, then the event type by
    /// EventTypeId, whose ShortName becomes the eventtype value. If the event type is absent the
    /// whole model is null, so eventname and server also stay unreplaced even though the definition
    /// was found.
    /// </summary>
    private async Task<EventMessageModel> GetEventDataFromDb(int workItemId)
    {
        var workItemReference = await _workItemReferenceRepository.FindAsync(
            wir => wir.WorkItemId == workItemId);

        if (workItemReference == null)
            return null;

        var eventDefinition = await _eventDefinitionRepository.FindAsync(
               ed => ed.EventId == workItemReference.EventId);

        if (eventDefinition == null)
            return null;

        var eventType = await _eventTypeRepository.FindAsync(
            et => et.Id == eventDefinition.EventTypeId);

        if (eventType != null)
        {
            return new EventMessageModel
            {
                EventName = eventDefinition.EventName,
                Server = eventDefinition.Server,
                EventType = eventType.ShortName
            };
        }
        return null;
    }

    private string ReplaceEventValues(string message, EventMessageModel eventMessageModel)
    {
        foreach (var variable in PDVariables.EventDefinitionVariables)
        {
            if (message.Contains("{{" + variable + "}}"))
            {
                string value = GetEventValue(variable, eventMessageModel);
                message = message.Replace("{{" + variable + "}}", value);
            }
        }
        return message;
    }

    private string GetEventValue(string variable, EventMessageModel eventMessageModel)
    {
        return variable.ToLower() switch
        {
            "eventname" => eventMessageModel.EventName ?? noDataMessage,
            "server" => eventMessageModel.Server ?? noDataMessage,
            "eventtype" => eventMessageModel.EventType ?? noDataMessage,
            _ => noDataMessage
        };
    }


    private async Task<string> ReplaceCustomFieldVariables(MessageModel messageModel)
    {
        if (!messageModel.Message.Contains("{{@"))
            return messageModel.Message;

        var customFieldVariables = new HashSet<string>();
        int startIndex = 0;

        while ((startIndex = messageModel.Message.IndexOf("{{@", startIndex)) >= 0)
        {
            // Looks for the closing braces from the marker's start. IndexOf returns -1 when none
            // remain, which ends the scan and leaves that unterminated marker as written.
            int endIndex = messageModel.Message.IndexOf("}}", startIndex);
            if (endIndex <= startIndex)
                break;

            // The name starts after the three marker characters. For example, "{{@Region}}" at
            // index 10 has its "}}" at 19, giving Substring(13, 6) = "Region".
            string fieldName = messageModel.Message.Substring(startIndex + 3, endIndex - startIndex - 3);
            customFieldVariables.Add(fieldName);

            // Resuming at the closing braces keeps the scan moving forward; the HashSet drops
            // repeated names, such as a field used twice.
            startIndex = endIndex;
        }

        if (customFieldVariables.Count == 0)
            return messageModel.Message;

        var fieldValues = await GetCustomFieldValues(messageModel.WorkItemId, customFieldVariables);

        foreach (var fieldName in customFieldVariables)
        {
            // A name with no definition, or with a data type other than String or Option, is
            // absent from fieldValues and renders "No data".
            string valueToReplace = fieldValues.ContainsKey(fieldName)
                ? fieldValues[fieldName]
                : noDataMessage;

            messageModel.Message = messageModel.Message.Replace("{{@" + fieldName + "}}", valueToReplace);
        }

        return messageModel.Message;
    }

    /// <summary>
    /// Issues one definition query per name, matched by exact FieldName, and one instance query per
    /// defined field for this work item. String fields fall back to the definition's InitialValue
    /// and then to "No data", while Option fields fall back directly to "No data". Add cannot meet
    /// a duplicate key because the names come from a HashSet.
    /// </summary>
    private async Task<Dictionary<string, string>> GetCustomFieldValues(int workItemId, HashSet<string> fieldNames)
    {
        var fieldValues = new Dictionary<string, string>();

        foreach (var fieldName in fieldNames)
        {
            var fieldDefinition = await _fieldDefinitionRepository.FindAsync(fd => fd.FieldName == fieldName);

            if (fieldDefinition == null)
                continue;
            
            // Only String and Option types are handled; any other data type adds nothing for this
            // name.
            if (fieldDefinition.DataType == FieldDefinitionModel.FieldDataType.String)
            {
                var stringValue = await _fieldInstanceStringRepository.FindAsync(
                    fis => fis.FieldId == fieldDefinition.FieldId && 
                           fis.WorkItemId == workItemId);
                
                if (stringValue != null)
                {
                    fieldValues.Add(fieldName, stringValue.FieldValue);
                }
                else
                {
                    fieldValues.Add(fieldName, fieldDefinition.InitialValue ?? noDataMessage);
                }
            }
            else if (fieldDefinition.DataType == FieldDefinitionModel.FieldDataType.Option)
            {
                var optionValue = await _fieldInstanceOptionRepository.FindAsync(
                    fio => fio.FieldId == fieldDefinition.FieldId && 
                           fio.WorkItemId == workItemId);
                
                if (optionValue != null)
                {
                    fieldValues.Add(fieldName, optionValue.FieldValue);
                }
                else
                {
                    fieldValues.Add(fieldName, noDataMessage);
                }
            }
        }

        return fieldValues;
    }
}
