/*
 * Wraps the given command type in a new DeviceCommandMessage, with no other conversion or checks.
 */
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public class DeviceCommandMutator : IDeviceCommandMutator
    {
        public DeviceCommandMessage Convert(DeviceCommandType source)
        {
            return new DeviceCommandMessage(source);
        }
    }
}
