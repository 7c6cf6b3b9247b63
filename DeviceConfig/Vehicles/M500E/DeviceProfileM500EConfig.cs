/*
 * Settings for an M500E vehicle profile. They hold three external outputs, numbered microphone and
 * camera slots, an event rewrite time, auxiliary-3 auto-start options and smart control
 * integration options.
 */
using Minotor.Boundary.DeviceConfig.Enums;

namespace Minotor.Boundary.DeviceConfig.Vehicles.M500E
{
    public class DeviceProfileM500EConfig : VehicleDeviceProfileBase
    {
        public DeviceProfileExternalOutput ExternalOutput1 { get; set; }

        public DeviceProfileExternalOutput ExternalOutput2 { get; set; }

        public DeviceProfileExternalOutput ExternalOutput3 { get; set; }

        public int EventsRewriteTime { get; set; }

        public Mic Wired1Mic { get; set; }

        public Mic Camera1Mic { get; set; }

        public Mic Camera2Mic { get; set; }

        public Mic Camera3Mic { get; set; }

        public DeviceProfileWGConfig.Camera Camera1 { get; set; }

        public DeviceProfileWGConfig.Camera Camera2 { get; set; }

        public DeviceProfileWGConfig.Camera Camera3 { get; set; }

        /// <summary>
        /// AutoOnAux3, its delay and its auto-stop flag work together as one auxiliary-3 setting
        /// group.
        /// </summary>
        public bool AutoOnAux3 { get; set; }

        public int AutoOnAux3Delay { get; set; }

        public bool AutoOnAux3AutoStop { get; set; }

        public SmartControlIntegrationOptions SmartControlIntegrationOptions { get; set; }
    }
}
