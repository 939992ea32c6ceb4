/*
 * Turns a JSON e-mail trigger action into a mail task and sends it for a work item. The action is
 * deserialized into a MailTask. Its subject and body are each run through the message processor
 * with the same work item and event context, and the processed text replaces the originals. The
 * connection whose Id matches the action's ServerId supplies the server string and credentials for
 * MailSender. Without a match nothing is sent and false is returned.
 */
using DORBENO.Core.EventTrigger;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models.TriggerAction;
using DORBENO.Core.Models;
using DORBENO.DatabaseAccess.Interfaces;
using Newtonsoft.Json;
using DORBENO.Services.Helpers;

namespace DORBENO.Services.EventTrigger
{
    public class EmailTriggerProcessor : ITriggerProcessor
    {
        private IConnectionRepository _connectionRepository;
        private IMessageProcessor _messageProcessor;

        public EmailTriggerProcessor(IConnectionRepository connectionRepository, IMessageProcessor messageProcessor)
        {
            _connectionRepository = connectionRepository;
            _messageProcessor = messageProcessor;
        }

        /// <summary>
        /// Forwards to the full overload with empty strings and nulls, which match that overload's
        /// defaults, so no source user, queue, event, last action or known queue is given.
        /// </summary>
        public async Task<bool> ProcessTrigger(string triggerAction, int workItemId)
        {
            return await ProcessTrigger(triggerAction, workItemId, string.Empty, null, null, string.Empty, null);
        }

        public async Task<bool> ProcessTrigger(string triggerAction, int workItemId, string sourceUser = "", int? sourceQueueId = null, int? eventId = null,
            string lastAction = "", int? knownQueueId = null)
        {
            var action = JsonConvert.DeserializeObject<EMailTriggerAction>(triggerAction);

            var mailTaskInfo = new MailTask
            {
                Enabled = true,
                ServerId = action.ServerId,
                From = action.From,
                CC = action.CC,
                BCC = action.BCC,
                ReplyTo = action.ReplyTo,
                Subject = action.Subject,
                Recipients = action.Recipients,
                Message = action.Message,
                Priority = action.Priority
            };

            // Null source queue and event ids become 0 here, while KnownQueueId is passed on still
            // nullable.
            mailTaskInfo.Subject = await _messageProcessor.ProcessMessage(new MessageModel()
            {
                Message = mailTaskInfo.Subject,
                WorkItemId = workItemId,
                SourceUser = sourceUser,
                SourceQueueId = sourceQueueId ?? 0,
                EventId = eventId ?? 0,
                LastAction = lastAction,
                KnownQueueId = knownQueueId
            });

            mailTaskInfo.Message = await _messageProcessor.ProcessMessage(new MessageModel()
            {
                Message = mailTaskInfo.Message,
                WorkItemId = workItemId,
                SourceUser = sourceUser,
                SourceQueueId = sourceQueueId ?? 0,
                EventId = eventId ?? 0,
                LastAction = lastAction,
                KnownQueueId = knownQueueId
            });

            // The lookup runs after both texts are processed, so a missing server still costs both
            // processor calls before false is returned.
            var connection = await _connectionRepository.FindAsync(conn => conn.Id == mailTaskInfo.ServerId);
            if (connection == null)
            {
                return false;
            }

            return MailSender.SendEmail(mailTaskInfo, connection.ConnectionString, connection.UserName, connection.Password);
        }
    }
}
