/*
 * Extends vehicle network settings with a list of Wi-Fi hotspots, built by copying an existing
 * VehicleNetworkSettings.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.DeviceConfig.Vehicles.M500E
{
    public class M500ENetworkSettings : VehicleNetworkSettings
    {
        public IList<VehicleWifiHotspot> WiFiHotspots { get; init; } = new List<VehicleWifiHotspot>();

        /// <summary>
        /// Copies nine values into the base constructor; a null argument fails before the base
        /// runs. Hotspots start as an empty list.
        /// </summary>
        public M500ENetworkSettings(VehicleNetworkSettings vehicleNetworkSettings) : base(
            vehicleNetworkSettings.PrimaryHost, 
            vehicleNetworkSettings.PrimaryPort, 
            vehicleNetworkSettings.Dns, 
            vehicleNetworkSettings.VehicleNetworkProfile, 
            vehicleNetworkSettings.LocationEnabled, 
            vehicleNetworkSettings.StreamingEnabled, 
            vehicleNetworkSettings.SecondaryHost, 
            vehicleNetworkSettings.SecondaryPort, 
            vehicleNetworkSettings.SecondaryUploadServerLte)
        {
        }
    }
}
