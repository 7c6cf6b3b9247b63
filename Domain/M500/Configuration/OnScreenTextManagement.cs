/*
 * On/off switches for each item of on-screen text: storage usage, speed, time, officer, vehicle,
 * light, siren, brake and aux states, radar, GPS, crash, wireless, transfer and camera status.
 * Each is a non-nullable bool, so an absent element reads as false.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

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
}
