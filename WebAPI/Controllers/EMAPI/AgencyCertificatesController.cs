/*
 * Serves the agency public key as a zip download. It asks the certificates service for the key
 * model and answers 404 when nothing comes back. Otherwise it builds an in-memory archive holding
 * the PEM key and, when metadata is present, a JSON file of that metadata. The archive is written
 * into a memory stream that must outlive the ZipArchive so its finished bytes can be returned.
 */
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Serialization;
using Microsoft.AspNetCore.Mvc;
using System.IO.Compression;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI
{
    [Route("api/[controller]")]
    [ApiController]
    public class AgencyCertificatesController : ControllerBase
    {
        private readonly IAgencyCertificatesService _agencyCertificatesService;
        public AgencyCertificatesController(IJsonSerializer jsonSerializer, IAgencyCertificatesService agencyCertificatesService)
            : base(jsonSerializer)
        {
            _agencyCertificatesService = agencyCertificatesService;
        }

        [HttpGet("pubkey")]
        [Produces("application/zip")]
        public async Task<IActionResult> GetPublicKey()
        {
            EcmsPublicKeyModel? publicKeyResponse = await _agencyCertificatesService.GetPublicKeyAsync();

            if (publicKeyResponse == null)
                return new NotFoundObjectResult(null);

            using (var outStream = new MemoryStream())
            {
                // leaveOpen is true so disposing the archive, which completes the zip structure,
                // does not close outStream; the bytes are read only after this block ends, because
                // reading earlier would give an incomplete archive.
                using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
                {
                    // Entries are stored uncompressed, so the zip only bundles the files.
                    var publicKeyFileEntry = archive.CreateEntry("elPublicKey.pem", CompressionLevel.NoCompression);
                    using (var publicKeyFileStream = publicKeyFileEntry.Open())
                    using (var publicKeyFileStreamWriter = new StreamWriter(publicKeyFileStream))
                        await publicKeyFileStreamWriter.WriteAsync(publicKeyResponse.PublicKey);

                    // Metadata is optional; without it the archive holds only the .pem entry.
                    if (publicKeyResponse.Metadata != null)
                    {
                        var metadataFileEntry = archive.CreateEntry("elPublicKey.json", CompressionLevel.NoCompression);
                        using (var metadataFileStream = metadataFileEntry.Open())
                        using (var metadataFileStreamWriter = new StreamWriter(metadataFileStream))
                        {
                            var metadata = JsonSerializer.Serialize(publicKeyResponse.Metadata);
                            await metadataFileStreamWriter.WriteAsync(metadata);
                        }
                    }
                }
                return File(outStream.ToArray(), "application/zip", "elPublicKey.zip");
            }
        }
    }
}
