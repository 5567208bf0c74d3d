using System;
using System.IO;
using Serilog;

namespace ControllerSubModule.Logger
{
    public static class LoggerProvider
    {
        /// <summary>
        /// The log files live in the app's data folder.
        /// </summary>
        public static string LogsFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "logs");

        /// <summary>
        /// Debug and above, one file a day, a week kept; the environment name goes on every event.
        /// </summary>
        public static LoggerConfiguration GetLoggerConfiguration(string environment)
        {
            return new LoggerConfiguration()
                .MinimumLevel.Debug()
                .Enrich.WithProperty("Environment", environment)
                .WriteTo.File(Path.Combine(LogsFolder, "log-.txt"), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7,
                    shared: true, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:l}{NewLine}{Exception}");
        }
    }
}
