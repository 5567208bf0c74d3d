/*
 * Sends one mail through SMTP, with an optional file attached, reading the sender, host and port
 * from Xamarin.Essentials preferences on each call, so a changed setting applies to the next mail.
 */
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using ControllerSubModule.Logger;
using Xamarin.Essentials;

namespace ControllerSubModule.Email
{
    /// <summary>
    /// Sends a mail over SMTP to the server named by the settings SmtpHost and SmtpPort.
    /// </summary>
    public class EmailSender : IEmailService
    {
        public const string HostKey = "SmtpHost";
        public const string PortKey = "SmtpPort";
        public const string FromKey = "SmtpFrom";

        public async Task SendEmailAsync(string to, string subject, string body, string attachmentPath)
        {
            using var message = new MailMessage(Preferences.Get(FromKey, "controllerapp@localhost"), to, subject, body);
            // If the attachment file is missing, it is skipped without an error and the mail still
            // goes out with just its body.
            if (!string.IsNullOrEmpty(attachmentPath) && File.Exists(attachmentPath))
            {
                message.Attachments.Add(new Attachment(attachmentPath));
            }

            // With no stored settings, this goes to localhost on port 25. The client and the
            // message are both disposed when the method returns, after the send has finished.
            using var client = new SmtpClient(Preferences.Get(HostKey, "localhost"), Preferences.Get(PortKey, 25));
            await client.SendMailAsync(message);
        }
    }
}
