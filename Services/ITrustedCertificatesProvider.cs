/*
 * Gives the trusted certificates both as X.509 objects and as encoded strings.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services;

public interface ITrustedCertificatesProvider
{
    IList<X509Certificate2> GetCertificates();

    IList<string> GetEncodedCertificates();
}
