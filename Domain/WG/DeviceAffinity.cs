/*
 * Immutable pairing of a service instance Guid with a device serial number, both fixed at
 * construction.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceAffinity
    {
        public DeviceAffinity(Guid serviceInstanceId, string serialNumber)
        {
            ServiceInstanceId = serviceInstanceId;
            SerialNumber = serialNumber;
        }

        public Guid ServiceInstanceId { get; }
        public string SerialNumber { get; }
    }
}
