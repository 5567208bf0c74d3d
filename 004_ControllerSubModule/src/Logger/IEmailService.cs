/*
 * The mail-sending contract that EmailSender implements over SMTP.
 */
using System.Threading.Tasks;

namespace ControllerSubModule.Logger
{
    public interface IEmailService
    {
        Task SendEmailAsync(string to, string subject, string body, string attachmentPath);
    }
}
