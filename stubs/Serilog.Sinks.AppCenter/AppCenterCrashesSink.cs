// Stand-in for the Serilog App Center sink (not served here): WriteTo.AppCenterCrashes reports events at or above the level as App Center errors (through the project's CrashSink) and keeps the recent trace; AttachTraceLogToCrashReport sends that trace with an unhandled crash.
using System;
using System.Collections.Generic;
using System.IO;
using ControllerSubModule.Logger;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Serilog
{
    public static class AppCenterCrashesLoggerConfigurationExtensions
    {
        private const int TraceLength = 100;
        private static readonly Queue<string> Trace = new Queue<string>();
        private static readonly MessageTemplateTextFormatter TraceFormatter =
            new MessageTemplateTextFormatter("{Timestamp:HH:mm:ss.fff} [{Level:u3}] {Message:l}{NewLine}{Exception}");
        private static bool _attached;

        public static LoggerConfiguration AppCenterCrashes(this LoggerSinkConfiguration sinkConfiguration, string appSecret,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Error, ITextFormatter formatter = null, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.Configured)
                AppCenter.Start(appSecret, typeof(Crashes));
            return sinkConfiguration.Sink(new TraceKeepingSink(new CrashSink(formatter, properties, restrictedToMinimumLevel)));
        }

        // An unhandled exception is reported with the last events logged before it.
        public static void AttachTraceLogToCrashReport(this ILogger logger)
        {
            if (_attached) return;
            _attached = true;
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                string trace;
                lock (Trace) trace = string.Concat(Trace);
                Crashes.TrackError(e.ExceptionObject as Exception, new Dictionary<string, string> { { "trace", trace } });
            };
        }

        private sealed class TraceKeepingSink : ILogEventSink
        {
            private readonly ILogEventSink _inner;

            public TraceKeepingSink(ILogEventSink inner)
            {
                _inner = inner;
            }

            public void Emit(LogEvent logEvent)
            {
                var writer = new StringWriter();
                TraceFormatter.Format(logEvent, writer);
                lock (Trace)
                {
                    Trace.Enqueue(writer.ToString());
                    while (Trace.Count > TraceLength) Trace.Dequeue();
                }
                _inner.Emit(logEvent);
            }
        }
    }
}
