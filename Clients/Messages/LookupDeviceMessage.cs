/*
 * Asks the grid to look up a device by its serial number.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class LookupDeviceMessage : DeviceSpecificMessageBase
    {
        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_LOOKUP_DEVICE;
    }
}
