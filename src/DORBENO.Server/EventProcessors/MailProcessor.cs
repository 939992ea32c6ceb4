/*
 * Handles a mail workflow event. It loads the mail settings stored for the current process and
 * event, and expands template placeholders in the subject, body and recipient list through the
 * message processor. When the settings are enabled, it sends the mail through the connection
 * record they reference. Unless that connection record is missing, the work item is then forwarded
 * to NextEventId through the work item reference repository, whether or not the mail was sent or
 * the send succeeded. Any exception ends in a logged false result.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using Serilog;
using Microsoft.Extensions.Configuration;
using DORBENO.Core.Models.Processing;
using DORBENO.Core.Models;
using DORBENO.Core.Helpers;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Services.Helpers;
using DORBENO.Core.Enums;
using System.Net.Mail;

namespace DORBENO.Server.EventProcessors;

public class MailProcessor : EventProcessor
{
    /// <summary>
    /// The only use of this field is the forwarding log line; the other log calls go through
    /// Logger.
    /// </summary>
    private readonly ILogger _logger;
    private readonly IMessageProcessor _msgProcessor;
    private readonly IWorkItemReferenceRepository _workItemReferenceRepository;
    private readonly IMailRepository _mailRepository;
    private readonly IConnectionRepository _connectionRepository;

    public MailProcessor(ILogger logger, IConfiguration configuration, IMessageProcessor msgProcessor, IWorkItemReferenceRepository workItemReferenceRepository,
        IMailRepository mailRepository, IConnectionRepository connectionRepository) : base(logger, configuration)
    {
        (_logger, _msgProcessor, _workItemReferenceRepository, _mailRepository, _connectionRepository) = (logger, msgProcessor, workItemReferenceRepository, mailRepository, connectionRepository);
    }

    /// <summary>
    /// Returns true once the work item has been forwarded. Returns false when no mail configuration
    /// or server record is found, or when any step throws.
    /// </summary>
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting mail event processing for WorkItemId: {WorkItemId}, EventId: {EventId}, ProcessId: {ProcessId}", 
            eventData.WorkItemId, eventData.CurrentEventId, processId);
        
        try
        {
            using var sqlConnection = new SqlConnection(ConnectionString);
            await sqlConnection.OpenAsync();
            Logger.Debug("Database connection opened for mail processing");
            
            Logger.Debug("Retrieving mail configuration for ProcessId: {ProcessId}, EventId: {EventId}", 
                eventData.CurrentProcessId, eventData.CurrentEventId);
            // The configuration is matched on both CurrentProcessId and CurrentEventId, not on the
            // processId argument.
            var mailConfiguration = await _mailRepository.FindAsync(
                atMail => atMail.ProcessId == eventData.CurrentProcessId
                          && atMail.EventId == eventData.CurrentEventId);
            
            if (mailConfiguration == null)
            {
                Logger.Warning("No mail configuration found for ProcessId: {ProcessId}, EventId: {EventId}", 
                    eventData.CurrentProcessId, eventData.CurrentEventId);
                return false;
            }
            
            Logger.Debug("Found mail configuration record");
            
            // ConnectionId.Value throws if it is null, which ends in the catch. Recipient, Cc and
            // Bcc are split on semicolons with empty entries dropped, so "a;;b" yields two
            // entries. Priority is matched through its string form, so it must equal a
            // MailPriority member name or numeric value.
            var mailTask = new MailTask
            {
                ServerId = mailConfiguration.ConnectionId!.Value,
                Recipients = mailConfiguration.Recipient.Split([';'], StringSplitOptions.RemoveEmptyEntries),
                From = mailConfiguration.From,
                ReplyTo = mailConfiguration.Reply,
                CC = mailConfiguration.Cc.Split([';'], StringSplitOptions.RemoveEmptyEntries),
                BCC = mailConfiguration.Bcc.Split([';'], StringSplitOptions.RemoveEmptyEntries),
                Subject = mailConfiguration.Subject,
                Message = mailConfiguration.Message,
                Enabled = mailConfiguration.Enable,
                Priority = (MailPriority)Enum.Parse(typeof(MailPriority), mailConfiguration.Priority.ToString())
            };
            
            Logger.Debug("Mail task configuration - ServerId: {ServerId}, Recipients: {RecipientCount}, From: {From}, Priority: {Priority}, Enabled: {Enabled}",
                mailTask.ServerId, mailTask.Recipients?.Length ?? 0, mailTask.From, mailTask.Priority, mailTask.Enabled);
            
            // Process message templates for dynamic content
            Logger.Debug("Processing message templates for Subject and Message");
            // The subject, body and recipients are each expanded with the same work item context;
            // a null SourceQueueId is passed as 0.
            mailTask.Subject = await _msgProcessor.ProcessMessage(new MessageModel
            {
                Message = mailTask.Subject,
                WorkItemId = eventData.WorkItemId,
                SourceUser = eventData.SourceUser,
                SourceQueueId = eventData.SourceQueueId ?? 0,
                EventId = eventData.CurrentEventId,
                LastAction = eventData.LastAction,
            });
            
            mailTask.Message = await _msgProcessor.ProcessMessage(new MessageModel
            {
                Message = mailTask.Message,
                WorkItemId = eventData.WorkItemId,
                SourceUser = eventData.SourceUser,
                SourceQueueId = eventData.SourceQueueId ?? 0,
                EventId = eventData.CurrentEventId,
                LastAction = eventData.LastAction,
            });
            

            // The recipients are rejoined into one string and expanded, so a placeholder can
            // produce several addresses. The result is split again, trimmed and filtered through
            // IsValidEmail. Entries that fail are dropped without a log entry, so the list can end
            // up empty.
            var recipientsValue = await _msgProcessor.ProcessMessage(new MessageModel
            {
                Message = String.Join(";", mailTask.Recipients),
                WorkItemId = eventData.WorkItemId,
                SourceUser = eventData.SourceUser,
                SourceQueueId = eventData.SourceQueueId ?? 0,
                EventId = eventData.CurrentEventId,
                LastAction = eventData.LastAction,
            });
            
            mailTask.Recipients = recipientsValue
                .Split([';'], StringSplitOptions.RemoveEmptyEntries)
                .Select(email => email.Trim())
                .Where(email => IsValidEmail(email))
                .ToArray();
            
            Logger.Debug("Processed message templates - Subject: {Subject}, MessageLength: {MessageLength}", 
                mailTask.Subject, mailTask.Message?.Length ?? 0);

            // Enabled only controls whether the mail is sent; the forward below runs in both
            // cases.
            if (mailTask.Enabled)
            {
                Logger.Debug("Retrieving mail server configuration for ConnectionId: {ConnectionId}", 
                    mailTask.ServerId);
                var server = await _connectionRepository.FindAsync(
                    atConn => atConn.Id == mailTask.ServerId
                );

                // A missing server record returns false before the forward, so the work item is
                // not moved to NextEventId.
                if (server == null)
                {
                    Logger.Error("Mail server configuration not found for ConnectionId: {ConnectionId}, WorkItemId: {WorkItemId}", 
                        mailTask.ServerId, eventData.WorkItemId);
                    return false;
                }
                
                Logger.Debug("Retrieved mail server configuration - UserName: {UserName}, ConnectionString: {ConnectionStringLength} chars",
                    server.UserName, server.ConnectionString?.Length ?? 0);
                
                Logger.Information("Sending email for WorkItemId: {WorkItemId} to {RecipientCount} recipient(s)",
                    eventData.WorkItemId, mailTask.Recipients?.Length ?? 0);
                
                // A false result from MailSender is only logged; processing still goes on to the
                // forward.
                var mailSent = MailSender.SendEmail(mailTask, server.ConnectionString, server.UserName, server.Password);

                if (mailSent)
                {
                    Logger.Information("Email sent successfully for WorkItemId: {WorkItemId}",
                        eventData.WorkItemId, eventData.NextEventId);
                }
                else
                {
                    Logger.Error("Failed to send email for WorkItemId: {WorkItemId}", eventData.WorkItemId);
                    // Continue processing - email failure shouldn't stop workflow
                }
            }
            else
            {
                Logger.Information("Mail task is disabled, skipping email send for WorkItemId: {WorkItemId}", eventData.WorkItemId);
            }

            Logger.Information("Updating work item reference to NextEventId: {NextEventId}", eventData.NextEventId);

            // The request names NextEventId as the new event and ForwardExistingWorkItem as the
            // server request, and stamps LastActionDate with local time.
            var forwardWorkItemReq = new ForwardWorkItemServerRequest
            {
                WorkItemId = eventData.WorkItemId,
                EventId = eventData.NextEventId,
                PendEventId = 0,
                PendingQueueId = null,
                ServerRequest = ServerRequest.ForwardExistingWorkItem,
                ServerRequestParam = null,
                LastActionDate = DateTime.Now
            };

            _logger.Information("WorkItemId: {WorkItemId} - Forwarding work item from EventId: {CurrentEventId} to NextEventId: {NextEventId}",
                eventData.WorkItemId, eventData.CurrentEventId, eventData.NextEventId);

            await _workItemReferenceRepository.ForwardWorkItemAsync(forwardWorkItemReq);
            Logger.Debug("Work item reference updated successfully");
            
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error processing mail event for WorkItemId: {WorkItemId}, EventId: {EventId}", 
                eventData.WorkItemId, eventData.CurrentEventId);
            return false;
        }
    }

    /// <summary>
    /// Accepts a string only when MailAddress parses it and its Address equals the trimmed input. A
    /// display-name form such as "Name &lt;user@host&gt;" parses, but it is rejected because
    /// Address holds only the bare part.
    /// </summary>
    private static bool IsValidEmail(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return false;
        
        try
        {
            var addr = new MailAddress(email);
            return addr.Address == email.Trim();
        }
        catch
        {
            // MailAddress throws on malformed input, and any exception here counts as invalid.
            return false;
        }
    }
}
