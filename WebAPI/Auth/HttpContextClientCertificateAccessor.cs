using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Http;

namespace Minotor.Boundary.WebAPI.Auth
{
    /// <summary>
    /// Reads the certificate the connection carries (from TLS or from certificate forwarding).
    /// </summary>
    public class HttpContextClientCertificateAccessor : IClientCertificateAccessor
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public HttpContextClientCertificateAccessor(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public X509Certificate2 Certificate => _httpContextAccessor.HttpContext?.Connection.ClientCertificate;
    }
}
