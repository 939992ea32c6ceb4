/*
 * Settings of an e-mail trigger action, deserialized from JSON and copied into a MailTask.
 */
using System.Net.Mail;

namespace DORBENO.Core.Models.TriggerAction;

public class EMailTriggerAction
{
    public int ServerId { get; set; }
    public string From { get; set; }
    public string ReplyTo { get; set; }
    public string Subject { get; set; }
    public string[] Recipients { get; set; }
    /// <summary>
    /// CC and BCC start as empty arrays, so JSON that leaves them out gives empty lists rather than
    /// null.
    /// </summary>
    public string[] CC { get; set; } = [];
    public string[] BCC { get; set; } = [];
    public string Message { get; set; }
    public MailPriority Priority { get; set; }
}
