using System.Net.Mail;

namespace DORBENO.Core.Models;

/// <summary>
/// An e-mail to send through the mail server connection <see cref="ServerId"/>.
/// </summary>
public class MailTask
{
    public bool Enabled { get; set; }
    public int ServerId { get; set; }
    public string From { get; set; }
    public string ReplyTo { get; set; }
    public string Subject { get; set; }
    public string[] Recipients { get; set; }
    public string[] CC { get; set; } = [];
    public string[] BCC { get; set; } = [];
    public string Message { get; set; }
    public MailPriority Priority { get; set; }
}
