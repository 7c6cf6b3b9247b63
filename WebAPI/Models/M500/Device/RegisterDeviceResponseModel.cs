/*
 * Reply to a device registration: the device identifier and the system time, both as strings.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class RegisterDeviceResponseModel
    {
        public string DeviceId { get; set; }

        public string SystemTime { get; set; }
    }
}
