/*
 * Sends an e-mail when a trigger fires. The action JSON is copied into a MailTask, and its subject
 * and body are run through the message processor with the work item and optional source context.
 * The SMTP host and credentials are then read from the ATConnection row chosen by ServerId. The
 * method returns the result of MailSender.SendEmail, or false when that row is missing.
 */
using System.Data;
using System.Net.Mail;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.TriggerAction;
using DORBENO.Services.Helpers;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace DORBENO.Server.Helpers.TriggerProcessors;

public class EmailTriggerProcessor : ITriggerProcessor
{
    private readonly IMessageProcessor _messageProcessor;

    public EmailTriggerProcessor(IMessageProcessor messageProcessor)
    {
        _messageProcessor = messageProcessor;
    }

    /// <summary>
    /// The interface overload passes an empty source user and leaves every other context value at
    /// its default.
    /// </summary>
    public async Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId)
        => await ProcessTrigger(sqlConnection, triggerAction, workItemId, string.Empty);

    public async Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId,
        string sourceUser = "", int? sourceQueueId = null, int? eventId = null, string lastAction = "",
        int? knownQueueId = null)
    {
        var action = JsonConvert.DeserializeObject<EMailTriggerAction>(triggerAction);

        // Enabled is always set to true, since the action JSON has no such setting.
        var mailTask = new MailTask()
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

        if (sqlConnection.State != System.Data.ConnectionState.Open)
        {
            sqlConnection.Open();
        }

        // Subject and body are processed separately with the same context. Missing source queue
        // and event ids are passed as 0, while KnownQueueId stays nullable.
        mailTask.Subject = await _messageProcessor.ProcessMessage(new MessageModel()
        {
            Message = mailTask.Subject,
            WorkItemId = workItemId,
            SourceUser = sourceUser,
            SourceQueueId = sourceQueueId ?? 0,
            EventId = eventId ?? 0,
            LastAction = lastAction,
            KnownQueueId = knownQueueId
        });

        mailTask.Message = await _messageProcessor.ProcessMessage(new MessageModel()
        {
            Message = mailTask.Message,
            WorkItemId = workItemId,
            SourceUser = sourceUser,
            SourceQueueId = sourceQueueId ?? 0,
            EventId = eventId ?? 0,
            LastAction = lastAction,
            KnownQueueId = knownQueueId
        });


        // This lookup runs after message processing, so a missing server is only found once both
        // texts have been built.
        using (SqlDataAdapter adp = new SqlDataAdapter())
        {
            adp.SelectCommand = new SqlCommand("SELECT ConnectionString, UserName, Password, DefaultFrom FROM ATConnection WHERE Id = @serverId", sqlConnection);
            adp.SelectCommand.Parameters.AddWithValue("@serverId", mailTask.ServerId);
            DataSet ds = new DataSet();
            adp.Fill(ds);
            if (ds.Tables[0].Rows.Count == 0)
            {
                return false; //something is wrong, mail is set,  but server is not specified
            }

            string smtpHost = "";
            string smtpUser = "";
            string smtpPass = "";

            // Each matching row overwrites all three values, so if several rows shared the id, the
            // last one would be used.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                smtpHost = row[0].ToString();
                smtpUser = row[1].ToString();
                smtpPass = row[2].ToString();
            }

            return MailSender.SendEmail(mailTask, smtpHost, smtpUser, smtpPass);
        }
    }
}
