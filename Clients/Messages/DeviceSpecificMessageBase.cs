/*
 * Base for grid messages addressed to one device by serial number.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public abstract class DeviceSpecificMessageBase : GridMessageBase
    {
        public string SerialNumber { get; set; }
    }
}
