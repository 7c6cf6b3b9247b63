/*
 * Only the device profile id is required, and it is fixed at construction. Every other entity id,
 * the operator username and the vehicle config change time are optional, set afterwards, and left
 * null when absent.
 */
using System;

namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// The database ids behind a device's assignment info.
    /// </summary>
    public class RoamingProfiles
    {
        public RoamingProfiles(long deviceProfileId)
        {
            DeviceProfileId = deviceProfileId;
        }

        public long DeviceProfileId { get; }

        public long? AssignedOperatorId { get; set; }

        public string AssignedOperatorUsername { get; set; }

        public long? WifiProfileId { get; set; }

        public long? DefaultOwnerId { get; set; }

        public long? VehicleNetworkProfileId { get; set; }

        public DateTime? VehicleConfigChangeTime { get; set; }
    }
}
