/*
 * Holds a device's serial number, agency, configuration, firmware and assignment data.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class Device
    {
        public Device(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Only subclasses can change the serial number after construction.
        /// </summary>
        public string SerialNumber { get; protected set; }
        public Guid AgencyId { get; set; }
        public string? ConfigVersion { get; set; }
        public string? FriendlyName { get; set; }
        public DeviceType DeviceType { get; set; }
        public Guid DeviceConfigurationId { get; set; }
        public string? FirmwareVersion { get; set; }
        /// <summary>
        /// Holds any AssignmentInfoBase subtype, such as BwcAssignmentInfo or
        /// VehicleAssignmentInfo, or null.
        /// </summary>
        public AssignmentInfoBase? AssignmentInfo { get; set; }
    }
}
