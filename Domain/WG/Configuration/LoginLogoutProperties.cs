using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class LoginLogoutProperties
{
    /// <summary>
    /// Gets/sets whether the officer currently logged in should always be logged out when the unit is shutdown.
    /// </summary>
    [XmlElement]
    public bool AutoLogoutOfficerOnShutdown { get; set; }

    /// <summary>
    /// Element named after the property; the login method itself is an attribute inside it.
    /// </summary>
    [XmlElement] 
    public LoginMethod LoginMethod { get; set; } = null!;
}
