// Stand-in for Serilog.Sinks.Xamarin (not served here): WriteTo.AndroidLog writes each event, formatted by the output template, to the device log; here that is the error stream (the screen owns stdout).
using System;
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Serilog
{
    public static class AndroidLogLoggerConfigurationExtensions
    {
        private const string DefaultOutputTemplate = "[{Level}] {Message:l}{NewLine:l}{Exception:l}";

        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum, string outputTemplate = DefaultOutputTemplate)
        {
            return sinkConfiguration.Sink(new AndroidLogSink(new MessageTemplateTextFormatter(outputTemplate)), restrictedToMinimumLevel);
        }

        private sealed class AndroidLogSink : ILogEventSink
        {
            private static readonly object Gate = new object();
            private readonly ITextFormatter _formatter;

            public AndroidLogSink(ITextFormatter formatter)
            {
                _formatter = formatter;
            }

            public void Emit(LogEvent logEvent)
            {
                var writer = new StringWriter();
                _formatter.Format(logEvent, writer);
                lock (Gate)
                    Console.Error.Write(writer.ToString());
            }
        }
    }
}
