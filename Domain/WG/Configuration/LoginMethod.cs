using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Represents the way the officer logs into the device. Currently supports barcode
/// and RFID properties.
/// </summary>
public class LoginMethod
{
    /// <summary>
    /// Gets or sets the method that the officer logs in. Currently supports RFID, barcode or AML?
    /// </summary>
    [XmlAttribute("method")] 
    public string Method { get; set; } = null!;

    /// <summary>
    /// Gets or sets the XML for the RFID properties if login method is RFID, blank otherwise
    /// </summary>
    [XmlElement("RFIDProperties")] 
    public string RfidProperties { get; set; } = null!;
}
