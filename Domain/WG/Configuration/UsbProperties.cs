/*
 * Three optional USB and Bluetooth adapter switches. Each nullable bool has a ShouldSerialize
 * method, so XmlSerializer writes only the switches that are set, and an absent element reads back
 * as null.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class UsbProperties
{
    [XmlElement]
    public bool? USBPort2Enabled { get; set; }
    public bool ShouldSerializeUSBPort2Enabled()
    {
        return USBPort2Enabled.HasValue;
    }

    [XmlElement]
    public bool? USBPortEnabled { get; set; }
    public bool ShouldSerializeUSBPortEnabled()
    {
        return USBPortEnabled.HasValue;
    }

    [XmlElement]
    public bool? ExternalBluetoothAdapterEnabled { get; set; }
    public bool ShouldSerializeExternalBluetoothAdapterEnabled()
    {
        return ExternalBluetoothAdapterEnabled.HasValue;
    }
}
