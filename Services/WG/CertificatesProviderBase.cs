/*
 * Base for trusted-certificate providers. A subclass loads its certificates once, during
 * construction, as pairs of encoded text and parsed certificate. The two getters then hand out one
 * half of each pair.
 */
using Minotor.Boundary.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services.WG;

public abstract class CertificatesProviderBase : ITrustedCertificatesProvider
{
    private readonly (string encodedCertificate, X509Certificate2 certificate)[] _x509Certificates;

    protected CertificatesProviderBase(Configuration.Configuration configuration)
    {
        // LoadCertificates is a virtual call made from the base constructor, so an override runs
        // before the subclass constructor body and can only rely on the configuration argument.
        _x509Certificates = LoadCertificates(configuration);
    }

    protected abstract (string encodedCertificate, X509Certificate2 certificate)[] LoadCertificates(Configuration.Configuration configuration);

    /// <summary>
    /// Each call builds a new array in load order, so changing the returned list leaves the stored
    /// pairs untouched.
    /// </summary>
    public IList<X509Certificate2> GetCertificates()
        => _x509Certificates
            .Select(x => x.certificate)
            .ToArray();

    public IList<string> GetEncodedCertificates()
        => _x509Certificates
            .Select(x => x.encodedCertificate)
            .ToArray();
}
