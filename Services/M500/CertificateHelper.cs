/*
 * Returns the common-name value from a certificate's subject, and throws unless exactly one
 * comma-separated subject part starts with CN.
 */
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services.M500;

public static class CertificateHelper
{
    public static string ParseSerialNumber(this X509Certificate2 certificate)
    {
        return certificate.Subject
            .Split(',')
            .Select(x => x.Trim())
            .Single(x => x.StartsWith("CN"))
            .Split('=')
            .Last();
    }
}
