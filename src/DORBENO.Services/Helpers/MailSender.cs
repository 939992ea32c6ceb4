/*
 * Sends one HTML, UTF-8 message per recipient over SMTP with SSL and the given credentials,
 * copying the task's CC and BCC lists onto every message.
 */
#pragma warning disable SYSLIB0014
namespace DORBENO.Services.Helpers;

using System;
using System.Net;
using System.Net.Mail;
using Core.Models;

public static class MailSender
{
    public static bool SendEmail(MailTask mailTask, string host, string userName, string password)
    {
        // Check for port number in host name
        string[] hostParts = host.Split(':');
        // Port 25 applies unless host contains a colon; a value such as relay:587 gives host relay
        // and port 587, and a non-numeric part after the colon makes TryParse set port to 0.
        int port = 25;
        if (hostParts.Length > 1)
        {
            host = hostParts[0];
            _ = int.TryParse(hostParts[1], out port);
        }

        using SmtpClient client = new SmtpClient(host, port)
        {
            DeliveryMethod = SmtpDeliveryMethod.Network,
            UseDefaultCredentials = false,
            Credentials = new NetworkCredential(userName.Trim(), password.Trim()),
            EnableSsl = true
        };
        MailAddress msgFrom = new MailAddress(mailTask.From);
        MailAddress replyTo = new MailAddress(mailTask.ReplyTo);

        // Each recipient gets a separate message, so recipients do not see each other, while CC
        // and BCC addresses receive one copy per recipient.
        foreach (string recipient in mailTask.Recipients)
        {
            MailAddress to = new MailAddress(recipient);

            using MailMessage msg = new MailMessage(msgFrom, to)
            {
                Priority = mailTask.Priority,
                ReplyToList = {replyTo},
                Subject = mailTask.Subject,
                SubjectEncoding = System.Text.Encoding.UTF8,
                Body = mailTask.Message,
                BodyEncoding = System.Text.Encoding.UTF8,
                IsBodyHtml = true
            };

            // Add CC recipients if any
            foreach (string cc in mailTask.CC)
            {
                if (!string.IsNullOrWhiteSpace(cc))
                {
                    msg.CC.Add(new MailAddress(cc));
                }
            }

            // Add BCC recipients if any
            foreach (string bcc in mailTask.BCC)
            {
                if (!string.IsNullOrWhiteSpace(bcc))
                {
                    msg.Bcc.Add(new MailAddress(bcc));
                }
            }
            client.Send(msg);
        }

        // Reached only after every Send has returned; a failed send or a malformed address throws
        // instead of returning false.
        return true;
    }
}
#pragma warning restore SYSLIB0014
