/*
 * Loads certificates from the database on the first request and serves that cached list
 * afterwards; the PEM variant converts the same cached list. Only stored records tagged VmsCerts,
 * with a private key id and not withdrawn, are returned. Records added later are not seen by the
 * same instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.Services;

public class VMARootCertificatesProvider : ITrustedCertificatesProvider
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private IList<X509Certificate2> _x509Certificates;

    public VMARootCertificatesProvider(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public IList<X509Certificate2> GetCertificates()
    {
        if (_x509Certificates == null)
        {
            var task = LoadCertificates(_serviceScopeFactory);
            // Blocks the calling thread until the async load finishes; a failure surfaces as an
            // AggregateException.
            task.Wait();

            _x509Certificates = task.Result;
        }

        return _x509Certificates;
    }

    public IList<string> GetEncodedCertificates()
    {
        return GetCertificates().Select(x => x.ExportCertificatePem()).ToList();
    }

    private static async Task<IList<X509Certificate2>> LoadCertificates(IServiceScopeFactory serviceScopeFactory)
    {
        // A scope per load lets the repository be resolved here and released once the query ends.
        using var scope = serviceScopeFactory.CreateScope();
        var repository = scope.ServiceProvider.GetRequiredService<EntityRepositoryFactory>()
            .Create<StoredCertificateRecord>();
        var certificates = await repository.GetAsync(
            x =>
                x.CertificateTypes != null &&
                x.CertificateTypes.Any(y => y.Type == StoredCertificateType.VmsCerts) &&
                x.PrivateKeyId != null &&
                x.WithdrawnOn == null);

        // The result is an array, so the returned IList has a fixed size and Add throws.
        return certificates
            .Select(x => new X509Certificate2(x.Certificate)).ToArray();
    }
}
