/*
 * Sets up the configuration sources and the Serilog logger for the host. Command-line arguments
 * are loaded first so that a "settings" key can name an extra JSON file. A "logging" key then
 * picks one of three setups: settings taken from configuration when it is absent, console only in
 * test mode, or otherwise an error-only console plus a rolling file in the named directory. All
 * three share the level override, filters and enrichers added at the end of the callback.
 */
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Compact;
using Minotor.Boundary.WebAPI.Logging;
using Minotor.Boundary.Configuration;
using Microsoft.Extensions.Configuration;

namespace Minotor.Boundary.WebAPI.Configurators
{
    public static class LoggingConfigurator
    {
        /// <summary>
        /// Written inside the directory named by the "logging" key.
        /// </summary>
        private const string LogFileName = "boundary_service.log";

        public static WebApplicationBuilder ConfigureLogging(this WebApplicationBuilder builder, params string[] args)
        {
            // Added first so that the "settings" key can be read from the command line.
            builder.Configuration.AddCommandLine(args);

            // GetSection returns an empty section rather than null, so settingsFile is null just
            // when no "settings" value was given.
            var settingsFile = builder.Configuration.GetSection("settings")?.Value;
            if (settingsFile != null)
            {
                builder.Configuration.AddJsonFile(settingsFile);
                // The command line is added again so that it still wins over the settings file.
                builder.Configuration.AddCommandLine(args);
            }
            
            // Defaults to false when the "test-mode" key is missing.
            var testMode = builder.Configuration.GetValue<bool>("test-mode", false);

            // With writeToProviders false, events do not also go to other
            // Microsoft.Extensions.Logging providers. With preserveStaticLogger false, the built
            // logger replaces the static Log.Logger.
            builder.Host.UseSerilog((ctx, services, lc) =>
            {
                // Without a "logging" directory, the whole setup comes from configuration, such as
                // a "Serilog" section, and the log-level key is not read.
                var logDirectory = builder.Configuration.GetValue<string>("logging");
                if (logDirectory == null) lc.ReadFrom.Configuration(ctx.Configuration);
                else if (testMode)
                {
                    // Enum.TryParse is case-sensitive here: "Warning" gives Warning, while
                    // "warning" or an unknown name falls back to Information.
                    LogEventLevel minLogEventLevel = Enum.TryParse(builder.Configuration.GetValue<string>("log-level", nameof(LogEventLevel.Information)), out LogEventLevel tmpLevel) ? tmpLevel : LogEventLevel.Information;

                    lc.MinimumLevel.Is(minLogEventLevel);
                    lc.WriteTo.Console(minLogEventLevel, "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}");
                }
                else
                {
                    LogEventLevel minLogEventLevel = Enum.TryParse(builder.Configuration.GetValue<string>("log-level", nameof(LogEventLevel.Information)), out LogEventLevel tmpLevel) ? tmpLevel : LogEventLevel.Information;
                    
                    lc.MinimumLevel.Is(minLogEventLevel);

                    // The console only receives Error and above, while the file below receives
                    // everything from the chosen minimum level up.
                    lc.WriteTo.Console(LogEventLevel.Error, "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}");

                    // Taken from the application's own container, so no second one is built.
                    var configuration = services.GetRequiredService<Configuration.Configuration>();

                    if (configuration.JsonLoggingEnabled)
                    {
                        // Files roll over at 900000 bytes and at most 20 are kept, so the logs on
                        // disk stay near 18 MB.
                        lc.WriteTo.File(new CompactJsonFormatter(), Path.Combine(logDirectory, LogFileName), minLogEventLevel, fileSizeLimitBytes: 900000, rollOnFileSizeLimit: true, retainedFileCountLimit: 20 );
                    }
                    else
                    {
                        // The ClassName property used in this template is supplied by
                        // ClassNameEnricher.
                        lc.WriteTo.File(Path.Combine(logDirectory, LogFileName), minLogEventLevel,
                        outputTemplate: "[{Timestamp:yyyy/MM/dd HH:mm:ss.fff} {Level:u3}] [{ClassName}] {Message}{NewLine:1}{Exception:1}",
                        fileSizeLimitBytes: 900000, rollOnFileSizeLimit: true, retainedFileCountLimit: 20);
                    }
                }
                // This and the following lines apply in all three branches. HttpClient logging
                // under the "agent" category is limited to warnings and above.
                lc.MinimumLevel.Override("System.Net.Http.HttpClient.agent", LogEventLevel.Warning);
                // LevelValue 3 is Warning, so Microsoft.* events below Warning, such as
                // Information-level request logs, are dropped.
                lc.Filter.ByExcluding("StartsWith(SourceContext, 'Microsoft.') and LevelValue < 3");
                lc.Filter.ByExcluding("StartsWith(SourceContext, 'LuckyPennySoftware.AutoMapper.License')");
                // Events carrying a NotImplementedException are dropped at any level.
                lc.Filter.ByExcluding("TypeOf(@x) like '%NotImplementedException%'");
                lc.Enrich.With(new ClassNameEnricher(), new LogLevelEnricher()).Enrich.WithDeviceSerialNumber();
                
            }
            , writeToProviders:false , preserveStaticLogger:false);
            return builder;
        }
    }
}
