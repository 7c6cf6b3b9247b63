/*
 * Lets a Serilog configuration register DeviceSerialNumberEnricher as
 * Enrich.WithDeviceSerialNumber(), created through its parameterless constructor; a null
 * configuration throws ArgumentNullException.
 */
using System;
using Serilog;
using Serilog.Configuration;

namespace Minotor.Boundary.WebAPI.Logging
{
    public static class DeviceSerialNumberLoggerConfigurationExtensions
    {
        public static LoggerConfiguration WithDeviceSerialNumber(this LoggerEnrichmentConfiguration enrichmentConfiguration)
        {
            if (enrichmentConfiguration == null)
                throw new ArgumentNullException(nameof(enrichmentConfiguration));

            return enrichmentConfiguration.With<DeviceSerialNumberEnricher>();
        }
    }
}
