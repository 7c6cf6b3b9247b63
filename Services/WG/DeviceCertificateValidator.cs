/*
 * Decides whether a device's client certificate is accepted. The chain is built against a custom
 * root store made up only of the certificates from all trusted providers. It must carry the
 * client-authentication usage, and revocation is not checked. ValidationDisabled exposes the
 * configuration switch, but IsValid does not consult it.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services.WG;

public class DeviceCertificateValidator : ICertificateValidator
{
    /// <summary>
    /// Extended key usage for TLS client authentication; a certificate chain without it fails to
    /// build under this policy.
    /// </summary>
    private static readonly Oid ClientCertificateOid = new Oid("1.3.6.1.5.5.7.3.2");
    private readonly IList<ITrustedCertificatesProvider> _trustedCertificatesProviders;
    private readonly IConfiguration _configuration;
    private readonly ILogger<DeviceCertificateValidator> _logger;

    public DeviceCertificateValidator(
        IList<ITrustedCertificatesProvider> trustedCertificatesProviders,
        IConfiguration configuration,
        ILogger<DeviceCertificateValidator> logger)
    {
        _trustedCertificatesProviders = trustedCertificatesProviders;
        _configuration = configuration;
        _logger = logger;
    }

    /// <summary>
    /// True unless "ValidateDeviceCertificate" parses as true, so a missing setting or a value such
    /// as "yes" counts as disabled.
    /// </summary>
    public bool ValidationDisabled
        => !bool.TryParse(_configuration["ValidateDeviceCertificate"], out var validate) || !validate;

    public bool IsValid(X509Certificate2 certificate, X509Chain chain = null)
    {
        // A chain created here is disposed when the method ends. A chain passed in stays with the
        // caller, but its ChainPolicy is overwritten.
        using var ownChain = chain == null ? new X509Chain() : null;
        if (chain == null)
        {
            chain = ownChain;
        }

        chain.ChainPolicy = BuildChainPolicy();
        var isValid = chain.Build(certificate);
        if (isValid)
        {
            _logger.LogDebug("Device certificate is valid");
            return isValid;
        }

        _logger.LogError("Device certificate is invalid - connection will be rejected");
        return isValid;
    }

    private X509ChainPolicy BuildChainPolicy()
    {
        var chainPolicy = new X509ChainPolicy
        {
            RevocationFlag = X509RevocationFlag.EntireChain,
            RevocationMode = X509RevocationMode.NoCheck,
            TrustMode = X509ChainTrustMode.CustomRootTrust,
            ApplicationPolicy =
            {
                ClientCertificateOid
            }
        };

        // Providers are asked for certificates on every build. With CustomRootTrust, only these
        // certificates can act as roots, not the machine's store.
        chainPolicy.CustomTrustStore.AddRange(
            _trustedCertificatesProviders
                .SelectMany(x => x.GetCertificates())
                .ToArray());

        return chainPolicy;
    }
}
