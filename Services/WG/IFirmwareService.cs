/*
 * Contract for reading firmware details by id or by device type string, and for loading an image
 * for a device did.
 */
using System;
using Minotor.Boundary.Domain.WG;
using System.Threading.Tasks;
using System.IO;

namespace Minotor.Boundary.Services.WG
{
    public interface IFirmwareService
    {
        Task<FirmwareDetails> GetFirmwareDetailsAsync(Guid firmwareId);
        Task<FirmwareDetails> GetLatestLteFirmwareDetailsAsync(string deviceType);
        /// <summary>
        /// The result pairs a size with a Task for the stream, which the caller must still await.
        /// </summary>
        Task<(Task<Stream> stream, long size)> LoadFirmwareAsync(Guid firmwareId, string deviceDid);
    }
}
