/*
 * Packages the agency public key as a zip download. The service supplies a transfer model; a null
 * model yields 404. Otherwise the key is written as a PEM entry, and the metadata, if present, as
 * a second entry. Entries are stored uncompressed.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1
{
    [ApiController]
    [Route("api/[controller]")]
    [ApiVersion("1.0")]
    public class AgencyCertificatesController : Base.ControllerBase
    {
        private readonly IAgencyCertificatesService _agencyCertificatesService;

        public AgencyCertificatesController(
            IJsonSerializer jsonSerializer,
            IAgencyCertificatesService agencyCertificatesService) : base(jsonSerializer)
        {
            _agencyCertificatesService = agencyCertificatesService;
        }

        /// <summary>
        /// Get the agency public key.
        /// </summary>
        /// <returns>
        /// If the public key is available, returns a zip archive containing it and its metadata.
        /// Otherwise, this endpoint will return a NotFound result.
        /// </returns>
        [HttpGet("pubkey")]
        [Produces("application/zip")]
        public async Task<IActionResult> GetPublicKey()
        {
            var publicKeyTransferModel = await _agencyCertificatesService.GetPublicKeyAsync();
            if (publicKeyTransferModel == null)
            {
                // NotFoundObjectResult with a null value produces a 404 with no body content.
                return new NotFoundObjectResult(null);
            }

            using MemoryStream outputStream = new MemoryStream();
            // leaveOpen is true so outputStream stays usable after the archive is disposed;
            // disposal at the end of this block writes the zip's central directory, so ToArray
            // must come after it.
            using (ZipArchive archive = new ZipArchive(outputStream, ZipArchiveMode.Create, true))
            {
                // NoCompression stores the key text as-is inside the archive.
                var pemFileInZipArchive = archive.CreateEntry("elPublicKey.pem", CompressionLevel.NoCompression);
                {
                    // The inner braces scope these using declarations so the writer flushes and
                    // the entry stream closes before another entry is created; in Create mode a
                    // ZipArchive allows only one open entry at a time.
                    await using var publicKeyFileStream = pemFileInZipArchive.Open();
                    await using var publicKeyFileStreamWriter = new StreamWriter(publicKeyFileStream);
                    await publicKeyFileStreamWriter.WriteAsync(publicKeyTransferModel.PublicKey);
                }

                // Without metadata the archive holds only the PEM entry.
                if (publicKeyTransferModel.Metadata is not null)
                {
                    var jsonFileInZipArchive = archive.CreateEntry("elPublicKey.json", CompressionLevel.NoCompression);
                    {
                        await using var publicKeyMetaDataStream = jsonFileInZipArchive.Open();
                        await using var publicKeyMetaDataStreamWriter = new StreamWriter(publicKeyMetaDataStream);
                        // The metadata object is serialized to text and written as
                        // elPublicKey.json.
                        var metadataString = JsonSerializer.Serialize(publicKeyTransferModel.Metadata);
                        await publicKeyMetaDataStreamWriter.WriteAsync(metadataString);
                    }
                }
            }
            
            // ToArray copies the whole buffer regardless of the stream's position, so no rewind is
            // needed here.
            return File(outputStream.ToArray(), "application/zip", "elPublicKey.zip");
        }
    }
}
