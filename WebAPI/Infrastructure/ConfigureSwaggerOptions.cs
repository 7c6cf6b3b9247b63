/*
 * Hooks into the options system as IConfigureOptions<SwaggerGenOptions>, so Configure runs when
 * the Swagger generator options are built and reads the versions the API explorer reports at that
 * moment, adding a document for each.
 */
using Asp.Versioning.ApiExplorer;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Minotor.Boundary.WebAPI.Infrastructure
{
    /// <summary>
    /// One Swagger document per API version.
    /// </summary>
    public class ConfigureSwaggerOptions : IConfigureOptions<SwaggerGenOptions>
    {
        private readonly IApiVersionDescriptionProvider _provider;

        public ConfigureSwaggerOptions(IApiVersionDescriptionProvider provider)
        {
            _provider = provider;
        }

        public void Configure(SwaggerGenOptions options)
        {
            foreach (var description in _provider.ApiVersionDescriptions)
            {
                // Each document is keyed by the version's group name, and only a deprecated
                // version gets a description.
                options.SwaggerDoc(description.GroupName, new OpenApiInfo
                {
                    Title = "Boundary",
                    Version = description.ApiVersion.ToString(),
                    Description = description.IsDeprecated ? "This API version has been deprecated." : null
                });
            }
        }
    }
}
