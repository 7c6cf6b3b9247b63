/*
 * Models the nested preferences block stored per officer: alert type, audio, Bluetooth pairing,
 * display, LED, sensor and turret settings. Optional values use nullable types, but only AlertType
 * and the LED AutoAdjust and SensorLedBrightness have ShouldSerialize methods that omit them when
 * null. The other nullable members are written as nil elements when null. Bluetooth data nests
 * three levels: the Bluetooth element, its PairingInfo and up to six device entries.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public class OfficerPrefsBwcConfig
    {
        public BwcPrefsAlertType? AlertType { get; set; }
        public BwcPrefsConfigAudioSettings AudioSettings { get; set; }

        /// <summary>
        /// The element is named Bluetooth, so renaming the property leaves the XML unchanged, but
        /// changing this name does not.
        /// </summary>
        [XmlElement("Bluetooth")]
        public BwcPrefsConfigBtSettings BluetoothInfo { get; set; }
        public BwcPrefsConfigDisplaySettings DisplaySettings { get; set; }
        public BwcPrefsConfigLedSettings LedSettings { get; set; }
        public BwcPrefsConfigSensorSettings Sensors { get; set; }
        public BwcPrefsConfigTurretSettings TurretSettings { get; set; }
        public BwcPrefsConfigExtendedAlertType ExtendedAlertType { get; set; }

        public bool ShouldSerializeAlertType()
        {
            return this.AlertType.HasValue;
        }
    }

    public class BwcPrefsConfigLedSettings
    {
        public bool? AutoAdjust { get; set; }
        public BwcPrefsLevel LedBrightness { get; set; }
        public BwcPrefsLevel? SensorLedBrightness { get; set; }

        public bool ShouldSerializeAutoAdjust()
        {
            return this.AutoAdjust.HasValue;
        }

        public bool ShouldSerializeSensorLedBrightness()
        {
            return this.SensorLedBrightness.HasValue;
        }
    }

    public class BwcPrefsConfigDisplaySettings
    {
        public BwcPrefsLevel? DisplayBrightness { get; set; }
        /// <summary>
        /// Shares its name with the LED settings member, but has no ShouldSerialize method here, so
        /// a null value is written rather than omitted.
        /// </summary>
        public BwcPrefsLevel? SensorLedBrightness { get; set; }
        public bool AutoAdjust { get; set; }
    }

    public class BwcPrefsConfigAudioSettings
    {
        public BwcPrefsLevel? Beep { get; set; }
    }

    public class BwcPrefsConfigTurretSettings
    {
        public bool TurretAutoAdjust { get; set; }
        public int TurretPosition { get; set; }
    }
    
    public class BwcPrefsConfigSensorSettings
    {
        public string FirearmSensorId { get; set; }
        public string SecondarySensorId { get; set; }
    }
    
    public class BwcPrefsConfigBtSettings
    {
        public string BtMacAddress { get; set; }
        public BwcPrefsConfigBtPairingInfo PairingInfo { get; set; }
    }

    public class BwcPrefsConfigBtPairingInfo
    {
        /// <summary>
        /// Six fixed slots rather than a list: each device is its own element, Device1 to Device6,
        /// and a slot left null is omitted.
        /// </summary>
        public BwcPrefsConfigBtDevice Device1 { get; set; }
        public BwcPrefsConfigBtDevice Device2 { get; set; }
        public BwcPrefsConfigBtDevice Device3 { get; set; }
        public BwcPrefsConfigBtDevice Device4 { get; set; }
        public BwcPrefsConfigBtDevice Device5 { get; set; }
        public BwcPrefsConfigBtDevice Device6 { get; set; }
    }

    public class BwcPrefsConfigBtDevice
    {
        [XmlAttribute("btAddress")]
        public string BtAddress { get; set; }

        public BwcPrefsBtDeviceType? DeviceType { get; set; }
        public string IdentityResolvingKey { get; set; }

        /// <summary>
        /// The XML element names here and below differ from the property names, so they must stay
        /// as given for existing documents to map onto these properties.
        /// </summary>
        [XmlElement("MasterLongTermKey")]
        public string CoreLongTermKey { get; set; }

        [XmlElement("SlaveLongTermKey")]
        public string WorkerLongTermKey { get; set; }
        public string LinkKey { get; set; }
    }

    public class BwcPrefsConfigExtendedAlertType
    {
        public BwcPrefsSoundAlertType? Sound { get; set; }
        public bool? LEDs { get; set; }
        public bool? Vibe { get; set; }
    }

}
