using System.IO;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG
{
    public interface IFileUploader
    {
        /// <summary>
        /// Returns the upload that UploadFileAsync addresses by its id; targetFilename is optional.
        /// </summary>
        Task<FileUpload> CreateFileUploadAsync(string did, string sourceFilename, string targetFilename = null);
        Task UploadFileAsync(System.Guid fileUploadId, Stream stream, long size);
        /// <summary>
        /// Records the Uri the device reports for a pending upload.
        /// </summary>
        Task UpdateFileUploadAsync(System.Guid fileUploadId, string uri);
    }
}
