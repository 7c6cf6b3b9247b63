/*
 * Serilog enricher that copies the serial number claim of the current HTTP request's user onto
 * each log event as DeviceSerialNumber. Events logged outside a request, or for users without that
 * claim, are left unchanged.
 */
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Serilog.Core;
using Serilog.Events;

namespace Minotor.Boundary.WebAPI.Logging
{
    public class DeviceSerialNumberEnricher : ILogEventEnricher
    {
        private const string DeviceSerialNumberPropertyName = "DeviceSerialNumber";

        private readonly IHttpContextAccessor _contextAccessor;

        /// <summary>
        /// Serilog's With&lt;T&gt;() needs a parameterless constructor; HttpContextAccessor reads
        /// the ambient request context, so a new instance still sees the current request.
        /// </summary>
        public DeviceSerialNumberEnricher() : this(new HttpContextAccessor())
        {
        }

        internal DeviceSerialNumberEnricher(IHttpContextAccessor contextAccessor)
        {
            _contextAccessor = contextAccessor;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (_contextAccessor.HttpContext == null)
                return;

            var deviceSerialNumber = GetDeviceSerialNumber();

            if (deviceSerialNumber == null)
                return;

            var deviceSerialNumberProperty = new LogEventProperty(DeviceSerialNumberPropertyName, new ScalarValue(deviceSerialNumber));

            // Overwrites any DeviceSerialNumber already on the event.
            logEvent.AddOrUpdateProperty(deviceSerialNumberProperty);
        }

        private string GetDeviceSerialNumber()
        {
            var context = _contextAccessor.HttpContext;
            if (context == null)
                return null;

            // FirstOrDefault, so a missing claim yields null and no property is added.
            var serialClaim = context.User.Claims.FirstOrDefault(x => x.Type == ClaimTypes.SerialNumber);
            return serialClaim?.Value;
        }
    }
}
