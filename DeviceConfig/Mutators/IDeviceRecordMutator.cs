/*
 * Contract converting stored device, device profile and vehicle network profile records into
 * configuration objects and a configuration id.
 */
using Minotor.Boundary.Data.Models;
using System;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public interface IDeviceRecordMutator
    {
        DeviceProfileConfiguration Convert(DeviceProfileRecord source);

        VehicleNetworkProfile Convert(VehicleNetworkProfileRecord source);

        Guid ConvertToConfigurationId(DeviceRecord source);
    }
}
