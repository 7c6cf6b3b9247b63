/*
 * Device status frame naming a device by serial number and Did, and naming the serving instance.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class DeviceStatusMessage : DeviceSpecificMessageBase
    {
        public string Did { get; set; }

        public string ServiceInstanceId { get; set; }

        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_DEVICE_STATUS;
    }
}
