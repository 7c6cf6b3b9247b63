using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.WebAPI.Auth
{
    public interface IClientCertificateAccessor
    {
        /// <summary>
        /// The client certificate of the current request; null outside a request or without one.
        /// </summary>
        X509Certificate2 Certificate { get; }
    }
}
