using System;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.WG;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Minotor.Boundary.WebAPI.Services
{
    /// <summary>
    /// Authenticates the client certificate of the connection (from TLS or from the forwarding
    /// header) and gives the caller exactly one serial-number claim, the certificate's CN, and one
    /// role claim, as the WG filters expect.
    /// </summary>
    public class DeviceCertificateAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = CertificateAuthenticationDefaults.AuthenticationScheme;

        public const string DeviceRole = "device";

        private readonly ICertificateValidator _certificateValidator;

        public DeviceCertificateAuthenticationHandler(
            IOptionsMonitor<AuthenticationSchemeOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder,
            ICertificateValidator certificateValidator)
            : base(options, logger, encoder)
        {
            _certificateValidator = certificateValidator;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var certificate = await Context.Connection.GetClientCertificateAsync();
            if (certificate == null)
            {
                return AuthenticateResult.NoResult();
            }

            // A forwarded certificate was not seen by the TLS handshake, so it is checked here too.
            if (!_certificateValidator.ValidationDisabled && !_certificateValidator.IsValid(certificate))
            {
                return AuthenticateResult.Fail("Client certificate failed validation");
            }

            string serialNumber;
            try
            {
                serialNumber = certificate.ParseSerialNumber();
            }
            catch (InvalidOperationException)
            {
                return AuthenticateResult.Fail("Client certificate subject has no single CN");
            }

            // Every certificate counts as a device: nothing tells an app certificate apart yet.
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.SerialNumber, serialNumber, ClaimValueTypes.String, ClaimsIssuer),
                new Claim(ClaimTypes.Role, DeviceRole, ClaimValueTypes.String, ClaimsIssuer)
            }, Scheme.Name);

            return AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name));
        }
    }
}
