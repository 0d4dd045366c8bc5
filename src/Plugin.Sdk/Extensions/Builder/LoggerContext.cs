/*
 * Bridges Serilog to the iiko front log. As an enricher, it adds the fixed tags to each event but
 * keeps any property that already has the same name. As a sink, it renders the message and writes
 * it at the matching iiko level.
 */
using System.Collections.Generic;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Sdk.Extensions.Builder {
    public sealed class LoggerContext : ILogEventEnricher, ILogEventSink {
        private readonly Dictionary<string, string> _tags;

        public LoggerContext(Dictionary<string, string> tags) {
            _tags = tags;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory) {
            foreach (var tag in _tags) {
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(tag.Key, tag.Value));
            }
        }

        public void Emit(LogEvent logEvent) {
            var message = logEvent.RenderMessage();
            // Warning maps to Warn, and Error or Fatal map to Error. Verbose, Debug and
            // Information fall to Info. The rendered text excludes the exception, which is passed
            // separately when present.
            switch (logEvent.Level) {
                case LogEventLevel.Warning:
                    PluginContext.Log.Warn(message);
                    break;
                // This guarded case is listed before the plain error case so that an attached
                // exception reaches the iiko log.
                case LogEventLevel.Error or LogEventLevel.Fatal when logEvent.Exception is not null:
                    PluginContext.Log.Error(message, logEvent.Exception);
                    break;
                case LogEventLevel.Error or LogEventLevel.Fatal:
                    PluginContext.Log.Error(message);
                    break;
                default:
                    PluginContext.Log.Info(message);
                    break;
            }
        }
    }
}
