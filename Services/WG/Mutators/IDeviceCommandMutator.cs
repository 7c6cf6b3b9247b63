/*
 * Contract that turns a device command type into a device command message.
 */
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public interface IDeviceCommandMutator
    {
        DeviceCommandMessage Convert(DeviceCommandType source);
    }
}
