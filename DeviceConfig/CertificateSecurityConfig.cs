/*
 * Pairs the device security mode with a certificate authority PEM string.
 */
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig
{
	public class CertificateSecurityConfig
	{
		public VmaSecurityMode SecurityMode { get; set; }

		public string VideoManagerCertificateAuthorityPem { get; set; }
	}
}
