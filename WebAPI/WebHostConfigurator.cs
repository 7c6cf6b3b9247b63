/*
 * Sets up Kestrel with two listeners, one for the core API and one for EMAPI, each bound to its
 * configured host and port. The core API always uses HTTPS without client certificates. EMAPI uses
 * HTTPS only when SslRequired is set, and asks for client certificates unless certificate
 * forwarding is enabled. On HTTPS listeners the server certificate comes from the Kestrel default
 * path only when client certificate validation is in force; otherwise the certificate provider
 * factory supplies it.
 */
using Minotor.Boundary.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Minotor.Boundary.Services;
using System.Net;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.WebAPI
{
    public static class WebHostConfigurator
    {
        public static WebApplicationBuilder ConfigureKestrel(this WebApplicationBuilder builder)
        {
            builder.WebHost.UseKestrel();
            builder.WebHost.ConfigureKestrel(serverOptions =>
            { 
                // Settings come from the application's service container, so Configuration must be
                // registered there for startup to succeed.
                var configuration = serverOptions.ApplicationServices.GetRequiredService<Configuration.Configuration>();

                ConfigureServerOptions(serverOptions, configuration.CoreApi, sslRequired: true, clientCertificateRequired: false);
                ConfigureServerOptions(serverOptions, configuration.EMAPI, 
                    sslRequired: configuration.SslRequired, 
                    clientCertificateRequired: !configuration.CertificateForwarding.CertificateForwardingEnabled);
            });

            return builder;
        }

        private static void ConfigureServerOptions(KestrelServerOptions serverOptions,
           Configuration.Configuration.WebApiConfiguration webApiConfiguration, bool sslRequired, bool clientCertificateRequired)
        {
            if (webApiConfiguration.Host == "0.0.0.0")
            {
                serverOptions.ListenAnyIP(webApiConfiguration.Port, 
                    options => ConfigureListenOptions(options, sslRequired, clientCertificateRequired));
                return;
            }

            serverOptions.Listen(IPAddress.Parse(webApiConfiguration.Host), webApiConfiguration.Port, 
                    options => ConfigureListenOptions(options, sslRequired, clientCertificateRequired));
        }

        private static void ConfigureListenOptions(ListenOptions options, bool sslRequired, bool clientCertificateRequired)
        {
            // When sslRequired is false the endpoint serves plain HTTP and no certificate settings
            // apply.
            if (sslRequired)
            {
                ConfigureHttpsListenOptions(options, clientCertificateRequired);
            }
        }

        private static void ConfigureHttpsListenOptions(ListenOptions options, bool clientCertificateRequired)
        {
            var configuration = options.ApplicationServices.GetRequiredService<IConfiguration>();
            string certificatePath = configuration["Kestrel:Certificates:Default:Path"];
            string certificatePassword = configuration["Kestrel:Certificates:Default:Password"];
            var certificateValidator = options.ApplicationServices.GetRequiredService<ICertificateValidator>();

            // A client certificate is demanded only if the caller asks for one and the validator
            // has not turned validation off. For example, EMAPI with forwarding disabled passes
            // true, but ValidationDisabled being true still makes this false, so NoCertificate is
            // applied.
            var certificateValidationRequired = clientCertificateRequired && !certificateValidator.ValidationDisabled;
            Action<HttpsConnectionAdapterOptions> configureHttpsOptions = (httpsOptions) =>
            {
                if (certificateValidationRequired)
                {
                    EnableClientCertificateMode(httpsOptions, certificateValidator);
                }
                else
                {
                    DisableClientCertificateMode(httpsOptions);
                }
            };

            // A configured certificate path is used only together with client certificate
            // validation. A blank path or no validation falls back to the provider's certificate,
            // which is always the case for the core API listener.
            if (!string.IsNullOrWhiteSpace(certificatePath) && certificateValidationRequired)
            {
                options.UseHttps(certificatePath, certificatePassword, configureHttpsOptions);
            }
            else
            {
                var certificateFactory = options.ApplicationServices.GetRequiredService<ServerCertificateProviderFactory>();
                // A provider is created for each HTTPS listener that reaches this branch.
                var certificateProvider = certificateFactory.Create();
                options.UseHttps(certificateProvider.GetCertificate(), configureHttpsOptions);
            }
        }

        private static void EnableClientCertificateMode(HttpsConnectionAdapterOptions httpsOptions, ICertificateValidator certificateValidator)
        {
            httpsOptions.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
            // The validator's verdict decides the handshake. The SSL policy errors argument is
            // discarded, so only the certificate and chain are judged.
            httpsOptions.ClientCertificateValidation = (certificate, chain, _) =>
            {
                return certificateValidator.IsValid(certificate, chain);
            };
        }

        private static void DisableClientCertificateMode(HttpsConnectionAdapterOptions httpsOptions)
        {
            // The server does not request a client certificate during the TLS handshake.
            httpsOptions.ClientCertificateMode = ClientCertificateMode.NoCertificate;
        }
    }
}
