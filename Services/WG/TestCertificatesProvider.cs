/*
 * Gives its base certificate provider certificates parsed from PEM text held in the class itself.
 * Each parsed certificate is paired with the exact text it came from.
 */
using System.Security.Cryptography.X509Certificates;
using Minotor.Boundary.Configuration;

namespace Minotor.Boundary.Services.WG;

public class TestCertificatesProvider : CertificatesProviderBase
{
    /// <summary>
    /// Each entry yields one certificate, so further certificates go in as separate array entries,
    /// each holding one complete PEM block.
    /// </summary>
    private static readonly string[] PemCertificates = new[]
    {
        @"-----BEGIN CERTIFICATE-----
MIIDizCCAnOgAwIBAgIJAN6dR9gCSMbUMA0GCSqGSIb3DQEBCwUAMFwxCzAJBgNV
BAYTAkdCMRIwEAYDVQQHDAlFZGluYnVyZ2gxDDAKBgNVBAoMA01TSTETMBEGA1UE
CwwKRWRlc2l4IFImRDEWMBQGA1UEAwwNRU1BUEktVGVzdC1DQTAeFw0yMzA0MjQx
NDI1MzVaFw0zMzA0MjExNDI1MzVaMFwxCzAJBgNVBAYTAkdCMRIwEAYDVQQHDAlF
ZGluYnVyZ2gxDDAKBgNVBAoMA01TSTETMBEGA1UECwwKRWRlc2l4IFImRDEWMBQG
A1UEAwwNRU1BUEktVGVzdC1DQTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoC
ggEBAMBOLq10gMBMC2jyT6x3NSFFPgSL1vhtH7HfM8/G19mebc2YWNyyNJYpwinQ
mDQOnW9Z63PbhyxFr51IfPgWWocc1oFVHuykcvjAC+NkTkq7hyPEeDbMx1g0nChy
clvOMwceNOyMNzoR2wDL2ElTURN3M0ES6HhlmO9pNfmmWJbib75AKdlhS+VTWZdI
iOJMQeU3x9Fhmf3J+2JpdSCpE7caoHUMH/i4EZuLm/TjHMks5e5NxCZcMwgE17Z5
cRoetRvaKoX7q/wtbPCvnn0S5hwGX2HTy1/3pMQ+O7rbH2vF+ZXUoLw5o+8fMWd6
SQ4Ir2TkQa73yrSecuqqIyg/TdMCAwEAAaNQME4wHQYDVR0OBBYEFN7kL9bKPTMm
0S1NOjQgbfdMY9j2MB8GA1UdIwQYMBaAFN7kL9bKPTMm0S1NOjQgbfdMY9j2MAwG
A1UdEwQFMAMBAf8wDQYJKoZIhvcNAQELBQADggEBAH11AesfmLV7gjPIAmrr57Ox
CblVMzLIah3gs+a4DC1IxFZ59Z0BmMz8lA+pSwtRhZ7nuuZFnfCpI1un12e4S8sy
q714cASwdnhQ7fpo13FV1b4kjCvxBgAney8eF5xE8CMi3GrZsQACcw8Ac81PCNoh
uYGgM2s0BxOwL71XHEjAKGp5qK1Bt5UTAHET1ZoHWT2uFSwtXk1tUlzQWrCmo1RY
2Y8cLjvYtSpHP03TdpELQUQe5mxXWtM9+mvHKyYrkacphf8nNm2quYlS/awuCC+c
PYNZw3WULYBjaGsy7SuFFvuYFTPrTK5L+tNflB7OHJfPprlwBjgNJhSWQwteJA8=
-----END CERTIFICATE-----"
    };
    /// <summary>
    /// A new default Configuration is handed to the base constructor, so callers create this
    /// provider without supplying any configuration.
    /// </summary>
    public TestCertificatesProvider()
        :base(new Configuration.Configuration())
    {
    }

    protected override (string encodedCertificate, X509Certificate2 certificate)[] LoadCertificates(Configuration.Configuration configuration)
    {
        // Array order is kept. CreateFromPem throws a CryptographicException if an entry is not
        // valid PEM, so one bad entry makes the whole load fail.
        return PemCertificates.Select(x => (x, X509Certificate2.CreateFromPem(x))).ToArray();
    }
}
