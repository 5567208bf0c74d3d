/*
 * Null-safe Serilog extension methods that write every event through one shared message template,
 * plus a helper that packs the log folder into a zip archive. Each logging method does nothing
 * when the logger is null, joins its extra values with " | ", and passes the prefix and action as
 * structured properties. MethodStarted and MethodEnded log at Debug, so they appear only where the
 * minimum level is Debug or lower, as LoggerProvider configures it.
 */
using System;
using System.IO;
using System.IO.Compression;
using Serilog;
using XamBasePacket.Bases;

namespace ControllerSubModule.Logger
{
    /// <summary>
    /// One line per action: "prefix action | value | value".
    /// </summary>
    public static class LoggerExtensions
    {
        private const string Template = "{Prefix} {Action} {Values}";

        public static void LogEvent(this ILogger logger, string action, string prefix = null, params string[] values)
        {
            logger?.Information(Template, prefix, action, Join(values));
        }

        public static void MethodStarted(this ILogger logger, string action, string prefix = null, params string[] values)
        {
            // Example: action "Login", prefix "AuthVM" and values "a", "b" render as "AuthVM Login
            // STARTED a | b" in the file sink, whose :l format writes strings without quotes.
            logger?.Debug(Template, prefix, action + " STARTED", Join(values));
        }

        public static void MethodEnded(this ILogger logger, string action, string prefix = null, params string[] values)
        {
            logger?.Debug(Template, prefix, action + " ENDED", Join(values));
        }

        public static void LogError(this ILogger logger, Exception ex, string action = null, string prefix = null, params string[] values)
        {
            logger?.Error(ex, Template, prefix, action, Join(values));
        }

        public static void LogError(this ILogger logger, string error, string action = null, string prefix = null, params string[] values)
        {
            // The error text goes into an extra {Error} property appended to the template. The
            // exception overload instead hands the exception to Serilog separately.
            logger?.Error(Template + " {Error}", prefix, action, Join(values), error);
        }

        public static void LogResponse<T>(this ILogger logger, T response, string action, string prefix = null, params string[] values) where T : IResponse
        {
            // A null response logs empty success, status and message values instead of throwing,
            // because of the null-conditional reads.
            logger?.Information(Template + " {Success} {StatusCode} {ErrorMessage}", prefix, action, Join(values),
                response?.IsSuccess, response?.StatusCode, response?.ErrorMessage);
        }

        /// <summary>
        /// Zips the app's log files into one archive in the temp folder and returns its path.
        /// </summary>
        public static string GetZippedLogs(this ILogger logger)
        {
            var zipPath = Path.Combine(Path.GetTempPath(), $"logs_{DateTime.Now:yyyyMMdd_HHmmss}.zip");
            // The timestamp has second precision, so two calls in the same second produce the same
            // name. The earlier zip is removed because ZipArchiveMode.Create fails on an existing
            // file, and File.Delete does not throw when nothing is there.
            File.Delete(zipPath);
            // Creating the folder first means that, when no logs exist yet, the method returns an
            // empty archive instead of failing in GetFiles.
            Directory.CreateDirectory(LoggerProvider.LogsFolder);
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var file in Directory.GetFiles(LoggerProvider.LogsFolder))
                {
                    // The current log file is still open for writing, so it is read shared.
                    using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    // Each entry is named by the file's own name, so the archive is flat.
                    using var target = zip.CreateEntry(Path.GetFileName(file)).Open();
                    source.CopyTo(target);
                }
            }
            logger?.LogEvent(nameof(GetZippedLogs), nameof(LoggerExtensions), zipPath);
            return zipPath;
        }

        private static string Join(string[] values)
        {
            // A null array gives an empty string. A null element inside the array becomes empty in
            // string.Join.
            return values == null ? string.Empty : string.Join(" | ", values);
        }
    }
}
