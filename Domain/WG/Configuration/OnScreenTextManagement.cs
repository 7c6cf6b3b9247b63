/*
 * Eighteen on/off flags for on-screen text items, each a child element named after its property.
 * Every member is a non-nullable bool, so all eighteen elements are always written, and an element
 * missing on read leaves its flag false.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class OnScreenTextManagement
{
    [XmlElement]
    public bool DiskUsage { get; set; }
    [XmlElement]
    public bool UsbUsage { get; set; }
    [XmlElement]
    public bool PatrolCarSpeed { get; set; }
    [XmlElement]
    public bool DateTime { get; set; }
    [XmlElement]
    public bool OfficerName { get; set; }
    [XmlElement]
    public bool VehicleId { get; set; }
    [XmlElement]
    public bool LightsStatus { get; set; }
    [XmlElement]
    public bool SirenStatus { get; set; }
    [XmlElement]
    public bool RadarSpeeds { get; set; }
    [XmlElement]
    public bool GpsCoordinates { get; set; }
    [XmlElement]
    public bool BrakesStatus { get; set; }
    [XmlElement]
    public bool Aux1Status { get; set; }
    [XmlElement]
    public bool Aux2Status { get; set; }
    [XmlElement]
    public bool Crash { get; set; }
    [XmlElement]
    public bool WirelessSignal { get; set; }
    [XmlElement]
    public bool TransferStatus { get; set; }
    [XmlElement]
    public bool BwCameraStatus { get; set; }
    [XmlElement]
    public bool WirelessMicStatus { get; set; }
}
