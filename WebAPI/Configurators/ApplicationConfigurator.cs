/*
 * Extension methods that set up the web host. ConfigureMvc works on the builder: it registers
 * controllers with two global exception filters, Newtonsoft JSON settings, query-string API
 * versioning and Swagger options. The other methods work on the built WebApplication, resolving
 * services from its container and adding middleware. ConfigureAuth reads the registered
 * Configuration object to decide whether HTTPS redirection and certificate forwarding run ahead of
 * authentication and authorization. Middleware runs in the order it is registered, so the order in
 * which callers invoke these methods sets the pipeline order.
 */
using Asp.Versioning;
using Asp.Versioning.ApiExplorer;
using Minotor.Boundary.Agent;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Binders;
using Minotor.Boundary.WebAPI.Filters;
using Minotor.Boundary.WebAPI.HealthChecks;
using Minotor.Boundary.WebAPI.Infrastructure;
using Minotor.Boundary.WebAPI.Models;
using Minotor.Boundary.WG;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Polly;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.WebAPI.Configurators
{
    public static class ApplicationConfigurator
    {
        /// <summary>
        /// Resolving ServiceBinder makes the container construct it at this point, while the
        /// returned variable is never used afterwards.
        /// </summary>
        public static IApplicationBuilder BindServices(this WebApplication app)
        {
            //do not remove. this shadow code will ensure service binder is initialized properly
            var serviceBinder = app.Services.GetRequiredService<ServiceBinder>();            
            

            return app;
        }

        public static WebApplicationBuilder ConfigureMvc(this WebApplicationBuilder builder)
        {
            builder.Services.AddControllers(options =>
            {
                // Both filters are added globally, so they cover every controller action.
                options.Filters.Add<GeneralExceptionFilter>();
                options.Filters.Add<EmapiExceptionFilter>();
            }).ConfigureApiBehaviorOptions(opt => { ApiBehaviorOptionsConfigurator.UseStandardValidationErrorFormat(opt); }
            ).AddNewtonsoftJson(x =>
            {
                // Properties are read and written in camelCase, so a DeviceId property appears as
                // deviceId.
                x.SerializerSettings.ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                };
                // Enums travel as their names rather than numbers. Null-valued properties are left
                // out of responses, and the output is written without indentation.
                x.SerializerSettings.Converters.Add(new StringEnumConverter());
                x.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                x.SerializerSettings.Formatting = Formatting.None;
            });


            builder.Services.AddApiVersioning(options =>
            {
                options.DefaultApiVersion = new ApiVersion(1, 0);
                // A request with no api-version parameter is handled as version 1.0 instead of
                // being rejected.
                options.AssumeDefaultVersionWhenUnspecified = true;
                // Responses carry headers listing the supported and deprecated versions.
                options.ReportApiVersions = true;
                // The version is read only from the query string, for example ?api-version=1.0.
                options.ApiVersionReader =  new QueryStringApiVersionReader("api-version");

            }).AddApiExplorer(options =>
            {
                // add the versioned api explorer, which also adds IApiVersionDescriptionProvider service
                // note: the specified format code will format the version as "'v'major[.minor][-status]"
                options.GroupNameFormat = "'v'VVV";

                // note: this option is only necessary when versioning by url segment. the SubstitutionFormat
                // can also be used to control the format of the API version in route templates
                options.SubstituteApiVersionInUrl = true;
            });

            // Through IConfigureOptions, ConfigureSwaggerOptions gets to adjust SwaggerGenOptions
            // when those options are built.
            builder.Services.AddTransient<IConfigureOptions<SwaggerGenOptions>, ConfigureSwaggerOptions>();


            return builder;
        }

        public static IApplicationBuilder ConfigureAuth(this WebApplication app)
        {
            var configuration = app.Services.GetRequiredService<Configuration.Configuration>();
            // HTTPS redirection is registered only when SslRequired is set; otherwise plain HTTP
            // requests are served as they are.
            if (configuration.SslRequired)
            {
                app.UseHttpsRedirection();
            }
            // Forwarding has to come before UseAuthentication, so that a client certificate passed
            // on by a proxy is attached to the connection when authentication runs.
            if (configuration.CertificateForwarding.CertificateForwardingEnabled)
            {
                app.UseCertificateForwarding();
            }
            
            // Authentication must precede authorization, which relies on the user that
            // authentication sets.
            app.UseAuthentication();
            

            app.UseAuthorization();
            return app;
        }
        public static IApplicationBuilder ConfigureWebSockets(this WebApplication app)
        {
            var configuration = app.Services.GetRequiredService<Configuration.Configuration>();
            int webSocketKeepAliveTimeout = configuration.WebsocketKeepAliveTimeout;

            // The configured value is in seconds: 30 gives a 30-second keep-alive interval, while
            // 0 or a negative value gives TimeSpan.Zero, which turns keep-alive pings off.
            var webSocketOptions = new WebSocketOptions
            {
                KeepAliveInterval = webSocketKeepAliveTimeout > 0 ? TimeSpan.FromSeconds(webSocketKeepAliveTimeout) : TimeSpan.Zero
            };

            app.UseWebSockets(webSocketOptions);


            return app;
        }

        public static IApplicationBuilder ConfigureHealthCheck(this WebApplication app)
        {
            // Configure the HTTP request pipeline.
            app.UseHealthChecks(BasicHealthCheck.Route, new HealthCheckOptions()
            {
                ResponseWriter = async (context, _) =>
                {
                    // The writer ignores the health report, so the body is always the current UTC
                    // time in round-trip "o" format whatever the result. Only the status code set
                    // by the middleware reflects health.
                    await context.Response.WriteAsJsonAsync(new HealthCheckResponse(DateTime.UtcNow.ToString("o")));
                }
            });
            return app;
        }
    }
}
