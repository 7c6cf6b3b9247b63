using System;
using Minotor.Boundary.WebAPI.Filters;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Attributes
{
    /// <summary>
    /// Lets through only callers that <see cref="WGDeviceAuthorizationFilter"/> accepts: devices with
    /// a session, or apps when app connections are enabled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class WGRegisteredDeviceAttribute : TypeFilterAttribute
    {
        public WGRegisteredDeviceAttribute() : base(typeof(WGDeviceAuthorizationFilter))
        {
        }
    }
}
