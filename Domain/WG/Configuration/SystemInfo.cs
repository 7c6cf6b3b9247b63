/*
 * Abstract base for device-wide system settings, holding shared members: passwords, units, time
 * zone and locale, plus nested blocks for smart phone, shutdown, display, GPS, temperature, power
 * and radar settings. Device variants derive from it to add their own elements. Configuration
 * classes expose the derived type, so the serializer knows which one to create.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public abstract class SystemInfo
    {
        [XmlElement]
        public string AdminPassword { get; set; }

        [XmlElement]
        public string SpeedUnit { get; set; }

        [XmlElement]
        public string TimeZoneName { get; set; }

        [XmlElement]
        public string Locale { get; set; }

        [XmlElement]
        public SmartPhoneSettings SmartPhoneSettings { get; set; }

        [XmlElement]
        public ShutdownTimeouts ShutdownTimeouts { get; set; }

        [XmlElement]
        public DisplaySettings DisplaySettings { get; set; }

        /// <summary>
        /// The element is named Gps, after the property, not after the GpsSettings type.
        /// </summary>
        [XmlElement]
        public GpsSettings Gps { get; set; }

        [XmlElement]
        public TemperatureSettings TemperatureSettings { get; set; }

        [XmlElement]
        public PowerBehavior PowerBehavior { get; set; }

        [XmlElement]
        public Radar Radar { get; set; }
    }
}
