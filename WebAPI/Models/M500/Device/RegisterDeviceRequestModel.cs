/*
 * Holds the fields a device sends when it registers, as plain settable properties with no logic of
 * its own.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    /// <summary>
    /// Only SerialNumber, FriendlyName and FirmwareVersion are checked by
    /// RegisterDeviceRequestModelValidator.
    /// </summary>
    public class RegisterDeviceRequestModel
    {
        public string ConfigVersion { get; set; }

        public string SerialNumber { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// DeviceType is a non-nullable value, so an omitted field leaves its default rather than
        /// null.
        /// </summary>
        public DeviceType DeviceType { get; set; }

        public string FirmwareVersion { get; set; }

        public string DeviceConfigurationId { get; set; }

    }
}
