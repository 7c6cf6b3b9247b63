/*
 * Adds a ClassName property holding the last dot-separated part of SourceContext, unless ClassName
 * is already present.
 */
using Serilog.Core;
using Serilog.Events;

namespace Minotor.Boundary.WebAPI.Logging
{
    public class ClassNameEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.Properties.TryGetValue("SourceContext", out var sourceContextValue);
            var sourceContext = sourceContextValue?.ToString();

            if (!string.IsNullOrWhiteSpace(sourceContext))
            {
                // The rendered ScalarValue keeps its quotes, so they are stripped first; "A.B.Foo"
                // becomes Foo.
                var parts = sourceContext.Replace("\"", "").Split(".");
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ClassName", parts[parts.Length - 1]));
            }
        }
    }
}
