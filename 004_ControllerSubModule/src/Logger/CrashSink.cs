/*
 * Forwards Serilog events to App Center crash reporting as handled errors. Emit drops events below
 * the minimum level and flattens the rest into a string dictionary: the level, the rendered
 * message, then one entry per event property. SendError then reports that dictionary together with
 * the event's exception.
 */
using System.IO;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ControllerSubModule.Logger {
    public class CrashSink : ILogEventSink {

        /// <summary>
        /// The minimum is Verbose, the lowest Serilog level, so every event passes the level check.
        /// </summary>
        public CrashSink() : this(null, null, LogEventLevel.Verbose) { }


        public CrashSink(ITextFormatter formatProvider, IDictionary<string, string> properties, LogEventLevel restrictedToMinimumLevel) {
            FormatProvider = formatProvider;
            Properties = properties;
            RestrictedToMinimumLevel = restrictedToMinimumLevel;
        }

        protected ITextFormatter FormatProvider { get; }

        protected LogEventLevel RestrictedToMinimumLevel { get; }

        protected IDictionary<string, string> Properties { get; }

        public void Emit(LogEvent logEvent) {
            // For example, with a Warning minimum, Information events return here and Error events
            // go on.
            if ( logEvent.Level < RestrictedToMinimumLevel ) return;

            var logData = new Dictionary<string, string> {
                { "level", logEvent.Level.ToString() },
                { "message", logEvent.RenderMessage() }
            };

            // Property names share the dictionary with "level" and "message", so a property with
            // either name makes Add throw ArgumentException.
            foreach ( var kv in logEvent.Properties ) {
                // Non-null scalars keep their plain ToString text, so strings get no quotes.
                if ( kv.Value is ScalarValue sv && sv.Value != null ) {
                    logData.Add(kv.Key, sv.Value.ToString());
                }
                else {
                    // Other values, including null scalars and structures, are written out through
                    // Serilog's own Render.
                    using ( var sw = new StringWriter() ) {
                        kv.Value.Render(sw);
                        var value = sw.ToString();
                        logData.Add(kv.Key, value);
                    }
                }
            }
            SendError(logEvent.Exception, logData);
        }

        /// <summary>
        /// Subclasses can override this to send the dictionary somewhere other than
        /// Crashes.TrackError.
        /// </summary>
        protected virtual void SendError(Exception exception, IDictionary<string, string> properties) {
            Crashes.TrackError(exception, properties);
        }
    }
}
