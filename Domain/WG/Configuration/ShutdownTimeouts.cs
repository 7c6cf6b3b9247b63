/*
 * Shutdown timing values kept as plain strings, with no parsing here, plus the nested
 * pending-shutdown element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class ShutdownTimeouts
{
    [XmlElement]
    public string MaxBatteryChargeTime { get; set; }

    [XmlElement]
    public string WirelessBeforeShutdown { get; set; }

    [XmlElement]
    public PendingShutdown PendingShutdown { get; set; }
}
