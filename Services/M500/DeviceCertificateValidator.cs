using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.M500;

public class DeviceCertificateValidator : ICertificateValidator
{
    /// <summary>
    /// Client-authentication extended key usage; chains for certificates without it fail to build.
    /// </summary>
    private static readonly Oid ClientCertificateOid = new Oid("1.3.6.1.5.5.7.3.2");

    private readonly ITrustedCertificatesProvider _trustedCertificatesProvider;
    private readonly IConfiguration _configuration;
    private readonly ILogger<DeviceCertificateValidator> _logger;

    public DeviceCertificateValidator(
        ITrustedCertificatesProvider trustedCertificatesProvider,
        IConfiguration configuration,
        ILogger<DeviceCertificateValidator> logger)
    {
        _trustedCertificatesProvider = trustedCertificatesProvider;
        _configuration = configuration;
        _logger = logger;
    }

    /// <summary>
    /// Validation counts as disabled when the setting is missing, unparsable or false, so it must
    /// be set to "true" explicitly.
    /// </summary>
    public bool ValidationDisabled =>
        !bool.TryParse(_configuration["ValidateDeviceCertificate"], out var validationEnabled) || !validationEnabled;

    public bool IsValid(X509Certificate2 certificate, X509Chain? chain = null)
    {
        // A caller-supplied chain has its policy overwritten here, so any policy it carried is
        // lost.
        using var ownChain = chain == null ? new X509Chain() : null;
        chain = chain ?? ownChain;
        chain.ChainPolicy = BuildChainPolicy();
        
        // Build returns false for any chain status problem, including an untrusted root or a wrong
        // usage.
        var result = chain.Build(certificate);

        if (result)
        {
            _logger.LogDebug("Device certificate is valid");
            return result;
        }
            
        _logger.LogError("Device certificate is invalid - connection will be rejected");

        return result;
    }

    /// <summary>
    /// Builds a fresh policy per call, so changes to the trusted certificate set show up on the
    /// next validation.
    /// </summary>
    private X509ChainPolicy BuildChainPolicy()
    {
        var chainPolicy = new X509ChainPolicy
        {
            // We want to build the entire cert chain to establish a trust relationship between the device certificate
            // and local trusted root CA
            RevocationFlag = X509RevocationFlag.EntireChain,
            // Never check if certificate has been revoked
            RevocationMode = X509RevocationMode.NoCheck,
            // Don't trust data in machine cert store - per trust anchor strategy
            TrustMode = X509ChainTrustMode.CustomRootTrust,
            ApplicationPolicy =
            {
                // Only want to validate device client certificates here
                ClientCertificateOid
            },
        };
        
        // Add all certs we want to trust here before building the chain
        chainPolicy.CustomTrustStore.AddRange(_trustedCertificatesProvider.GetCertificates().ToArray());

        return chainPolicy;
    }
}
