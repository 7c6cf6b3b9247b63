/*
 * Asks the grid to drop a registered device, named by serial number.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class UnregisterDeviceMessage : DeviceSpecificMessageBase
    {
        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_UNREGISTER_DEVICE;
    }
}
