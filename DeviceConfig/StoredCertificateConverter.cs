/*
 * Turns a stored certificate into PEM text by exporting its DER bytes, Base64-encoding them and
 * wrapping them at 64 characters between the BEGIN and END lines.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig;

public class StoredCertificateConverter : IStoredCertificateConverter
{
    public string ConvertToPem(StoredCertificateRecord src)
    {
        string base64Cert = Convert.ToBase64String(
            new X509Certificate2(src.Certificate).Export(X509ContentType.Cert)
        );

        var pemCert = @"-----BEGIN CERTIFICATE-----" + "\n";
        // Each pass takes up to 64 characters, so 1500 characters give 23 full lines and one of
        // 28; the END line gets no trailing newline.
        for (int i = 0; i < base64Cert.Length; i += 64)
        {
            pemCert += base64Cert.Substring(i, Math.Min(64, base64Cert.Length - i)) + "\n";
        }

        pemCert += @"-----END CERTIFICATE-----";

        return pemCert;
    }
}
