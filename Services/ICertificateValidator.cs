/*
 * Checks an X.509 certificate, optionally with its chain; ValidationDisabled reports whether
 * checking is off.
 */
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services;

public interface ICertificateValidator
{
    bool ValidationDisabled { get; }

    bool IsValid(X509Certificate2 certificate, X509Chain chain = null);
}
