/*
 * Registers a device by serial number with a name, serving instance and kind; a null Type leaves
 * the kind unstated.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class RegisterDeviceMessage : DeviceSpecificMessageBase
    {
        public string ServiceInstanceId { get; set; }

        public string DeviceName { get; set; }

        public BoundaryRegisterDeviceType? Type { get; set; }

        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_REGISTER_DEVICE;
    }
}
