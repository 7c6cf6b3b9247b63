using Minotor.Boundary.Domain.WG;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services.WG
{
    /// <summary>
    /// Supplies default firmware details.
    /// </summary>
    public interface IFirmwareProvider
    {
        /// <summary>
        /// One overload takes a device id and a DeviceType; the other takes the device type as a
        /// string.
        /// </summary>
        Task<FirmwareDetails> GetDefaultFirmwareAsync(string did, DeviceType deviceType);
        Task<FirmwareDetails> GetDefaultFirmwareAsync(string deviceType);
        /// <summary>
        /// Null when no image has that id.
        /// </summary>
        Task<FirmwareDetails> GetFirmwareAsync(System.Guid firmwareId);
    }
}
