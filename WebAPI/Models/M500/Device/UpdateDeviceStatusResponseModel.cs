/*
 * Reply to a device status update, carrying the system time as a string.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class UpdateDeviceStatusResponseModel
    {
        public string SystemTime { get; set; }
    }
}
