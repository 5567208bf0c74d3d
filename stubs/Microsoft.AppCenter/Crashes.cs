// Stand-in for Microsoft.AppCenter.Crashes (not served here): TrackError writes the error report to stderr, as a crash report would be queued.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static readonly object Gate = new object();

        /// <summary>
        /// This stub writes the report to standard error instead of doing what App Center's Crashes
        /// does, which is to record the handled error and send it to the App Center service.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var sb = new StringBuilder();
            sb.Append("[crash] ").Append(DateTimeOffset.Now.ToString("O"));
            sb.Append(' ').Append(exception == null ? "(no exception)" : exception.GetType().FullName + ": " + exception.Message);
            if (properties != null)
            {
                foreach (var kv in properties)
                    sb.AppendLine().Append("  ").Append(kv.Key).Append(" = ").Append(kv.Value);
            }
            if (exception?.StackTrace != null)
                sb.AppendLine().Append(exception.StackTrace);
            lock (Gate)
                Console.Error.WriteLine(sb.ToString());
        }
    }
}
