using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services;

/// <summary>
/// Provides a programmatically generated self-signed server certificate as the fallback when the
/// bs-keystore environment variable is not configured. The generated
/// certificate uses a modern RSA 2048 key pair and the SHA-256 signature algorithm, supports the
/// ServerAuth enhanced key usage, and is valid for CN=localhost with a Subject Alternative Name of
/// DNS=localhost.
/// </summary>
public class DefaultServerCertificateProvider : IServerCertificateProvider
{
    /// <summary>
    /// Created once in the constructor, so every call to GetCertificate returns the same
    /// certificate for the lifetime of this provider.
    /// </summary>
    private readonly X509Certificate2 _certificate;

    public DefaultServerCertificateProvider(ILogger<DefaultServerCertificateProvider> logger)
    {
        logger.LogDebug("DefaultServerCertificateProvider: generating self-signed localhost certificate...");

        // The RSA key is disposed at the end of the constructor, so the certificate must not
        // depend on this instance afterwards.
        using var rsa = RSA.Create(2048);

        var subject = new X500DistinguishedName("CN=localhost");
        var request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        // Mark the certificate as not a CA (end-entity only)
        request.CertificateExtensions.Add(
            new X509BasicConstraintsExtension(false, false, 0, false));

        // Key usage: digital signature + key encipherment suitable for TLS key exchange
        request.CertificateExtensions.Add(
            new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment,
                false));

        // Enhanced Key Usage: ServerAuth (required for TLS server endpoints)
        request.CertificateExtensions.Add(
            new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, // id-kp-serverAuth (RFC 5280)
                false));

        // Subject Key Identifier derived from the public key
        request.CertificateExtensions.Add(
            new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

        // Subject Alternative Name: DNS localhost
        var sanBuilder = new SubjectAlternativeNameBuilder();
        // Clients match the host name against the SAN, so the CN alone is not enough for
        // "localhost".
        sanBuilder.AddDnsName("localhost");
        request.CertificateExtensions.Add(sanBuilder.Build());

        // Valid from one day in the past (clock-skew protection) to two years from now
        using var generated = request.CreateSelfSigned(
            DateTimeOffset.UtcNow.AddDays(-1),
            DateTimeOffset.UtcNow.AddYears(2));

        // Export + load so that SslStream receives a handle that is not bound to a disposed RSA provider
        var pfxBytes = generated.Export(X509ContentType.Pfx);
        // Reloading from PFX bytes gives a certificate that owns its own copy of the private key;
        // the null password matches the passwordless export above.
        _certificate = new X509Certificate2(pfxBytes, (string)null, X509KeyStorageFlags.Exportable);

        logger.LogDebug(
            "DefaultServerCertificateProvider: certificate generated. Subject={Subject}, Thumbprint={Thumbprint}, ValidTo={ValidTo}",
            _certificate.Subject,
            _certificate.Thumbprint,
            _certificate.NotAfter);
    }

    public X509Certificate2 GetCertificate() => _certificate;
}
