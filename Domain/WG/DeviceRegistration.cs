/*
 * Ties a device to a Did string and a registration Guid, timestamped when the object is
 * constructed.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceRegistration
    {
        /// <summary>
        /// Generates a fresh random DeviceId for each registration.
        /// </summary>
        public DeviceRegistration(Device device, string did)
            : this(Guid.NewGuid(), device, did)
        {
        }

        public DeviceRegistration(Guid deviceId, Device device, string did)
        {
            DeviceId = deviceId;
            Device = device;
            Did = did;
            // Uses local clock time, not UTC, and the setter lets callers replace it.
            RegistrationTime = DateTime.Now;
        }

        public Device Device { get; init; }
        /// <summary>
        /// Reads through Device on every access, so it follows the device's current serial number.
        /// </summary>
        public string SerialNumber => Device.SerialNumber;
        public string Did { get; init; }
        public Guid DeviceId { get; init; }
        public DateTime RegistrationTime { get; set; }
        public bool CompatibleAssignmentInfo { get; set; }
        public string? AssignedOperatorName { get; set; }
    }
}
