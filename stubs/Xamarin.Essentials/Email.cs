// Stand-in for Xamarin.Essentials (not served here): Email shows the composed message on the host screen.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            to ??= new string[0];
            HostScreen.LastEmail = (subject, body, to);
            HostScreen.Show?.Invoke($"[email] to: {string.Join(", ", to)} subject: {subject} body: {body}");
            return Task.CompletedTask;
        }
    }
}
