/*
 * Returns the server's X.509 certificate, synchronously, with no arguments.
 */
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services;

public interface IServerCertificateProvider
{
    X509Certificate2 GetCertificate();
}
