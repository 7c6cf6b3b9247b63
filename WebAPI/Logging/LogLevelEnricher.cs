/*
 * Adds LevelValue, the level as a number from Verbose 0 to Fatal 5, and LevelName, its enum name,
 * to each event unless the property is already present.
 */
using Serilog.Core;
using Serilog.Events;

namespace Minotor.Boundary.WebAPI.Logging
{
    public class LogLevelEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("LevelValue", (int)logEvent.Level));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("LevelName", logEvent.Level.ToString()));
        }
    }
}
