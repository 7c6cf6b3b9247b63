using System;
using Minotor.Boundary.WebAPI.Filters;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Attributes
{
    /// <summary>
    /// Checks the X-WG-Tenant-Id header against the agency through
    /// <see cref="WGAgencyAuthorizationFilter"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class WGAuthorizeAgencyAttribute : TypeFilterAttribute
    {
        public WGAuthorizeAgencyAttribute() : base(typeof(WGAgencyAuthorizationFilter))
        {
        }
    }
}
