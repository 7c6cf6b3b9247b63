/*
 * Writes a health report as the HTTP response body. It uses Newtonsoft.Json with camel-case
 * property names, null values omitted and no indentation.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Minotor.Boundary.WebAPI.HealthChecks
{
    public static class HealthCheckHelper
    {
        /// <summary>
        /// Built once and shared, so each response reuses the same settings and contract resolver.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            },
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None
        };

        public static async Task WriteResponse(HttpContext context, HealthReport result)
        {
            // Set before writing, since headers cannot change once the body starts.
            context.Response.ContentType = "application/json; charset=utf-8";

            var json = JsonConvert.SerializeObject(result, SerializerSettings);
            await context.Response.WriteAsync(json);
        }
    }
}
