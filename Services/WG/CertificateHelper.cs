/*
 * Extension that takes the value of the CN part from a certificate's subject string.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services.WG;

public static class CertificateHelper
{
    public static string ParseSerialNumber(this X509Certificate2 certificate)
    {
        // Single throws unless exactly one trimmed, comma-separated part starts with "CN". For
        // example, "O=X, CN=ABC123" yields "ABC123", because only the text after the last '=' is
        // kept.
        return certificate.Subject
            .Split(',')
            .Select(x => x.Trim())
            .Single(x => x.StartsWith("CN"))
            .Split('=')
            .Last();
    }
}
