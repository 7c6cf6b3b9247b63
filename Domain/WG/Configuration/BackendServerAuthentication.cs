/*
 * XML-serializable backend authentication settings: a security mode element and an optional trust
 * anchor certificate string that starts as null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class BackendServerAuthentication
{
    [XmlElement] 
    public ServerSecurityMode ServerSecurityMode { get; set; }

    [XmlElement]
    [SuppressMessage("Design", "CA1056:Uri properties should not be strings", Justification = "Cannot change as it's published")]
    public string? TrustAnchorCertificate { get; set; } = null!;
}
