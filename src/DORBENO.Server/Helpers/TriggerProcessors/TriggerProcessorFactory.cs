/*
 * Maps a trigger action type to the processor that carries it out, creating a new processor
 * instance on each call.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;

namespace DORBENO.Server.Helpers.TriggerProcessors
{
    internal static class TriggerProcessorFactory
    {
        public static ITriggerProcessor GetTriggerProcessor(ATTriggerAction triggerAction, IMessageProcessor messageProcessor)
        {
            // Only the email processor is given the message processor, and any action not listed
            // here throws NotImplementedException.
            return triggerAction switch
            {
                ATTriggerAction.SendEmail => new EmailTriggerProcessor(messageProcessor),
                ATTriggerAction.SendToEvent => new MoveToEventTriggerProcessor(),
                ATTriggerAction.SendToProcess => new MoveToProcessTriggerProcessor(),
                ATTriggerAction.RunSqlQueryWithResultInFolderField => new AssignFolderFieldValueFromQueryTriggerProcessor(),
                _ => throw new NotImplementedException($"Trigger action '{triggerAction}' is not implemented.")
            };
        }
    }
}
