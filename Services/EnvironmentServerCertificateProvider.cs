/*
 * Reads a server certificate once, at construction, from two environment variables: one holds the
 * certificate bytes in base64, the other holds the password in base64. A variable that is not set
 * raises CertificateNotFoundException, which ServerCertificateProviderFactory catches to fall back
 * to the generated certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Minotor.Boundary.Services;

public class EnvironmentServerCertificateProvider : IServerCertificateProvider
{
    private const string DefaultEnvVarNameCertificate = "bs-keystore";
    private const string DefaultEnvVarNamePassword = "bs-password";

    private readonly X509Certificate2 _certificate;

    public EnvironmentServerCertificateProvider(
        string envVarNameCertificate = DefaultEnvVarNameCertificate,
        string envVarNamePassword = DefaultEnvVarNamePassword)
    {
        var certificateBase64 = Environment.GetEnvironmentVariable(envVarNameCertificate);
        // Only an unset variable is rejected here; a set but empty value goes on to decoding.
        if (certificateBase64 == null)
        {
            throw new CertificateNotFoundException(
                $"Undefined environment variable '{envVarNameCertificate}'");
        }

        var passwordBase64 = Environment.GetEnvironmentVariable(envVarNamePassword);
        if (passwordBase64 == null)
        {
            throw new CertificateNotFoundException(
                $"Undefined environment variable '{envVarNamePassword}'");
        }

        // Latin-1 maps each decoded byte to one character. Bad base64 makes Convert throw
        // FormatException, which the factory does not catch.
        _certificate = new X509Certificate2(
            Convert.FromBase64String(certificateBase64),
            Encoding.Latin1.GetString(Convert.FromBase64String(passwordBase64)));
    }

    public X509Certificate2 GetCertificate() => _certificate;
}
