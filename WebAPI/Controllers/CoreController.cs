/*
 * Serves a device's configuration, looked up by numeric id, and a bundle of CA certificates. Both
 * configuration endpoints fetch the configuration from the device service with PasswordVersion.V1.
 * They differ only in how the mutator renders it: as a string body, or as a stream returned as a
 * named attachment. The certificate endpoint gathers the encoded certificates from every injected
 * provider and joins them into one text file built in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.WG;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.WebAPI.Mutators;
using System.Collections.Generic;

namespace Minotor.Boundary.WebAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CoreController : ControllerBase
    {
        /// <summary>
        /// Providers are read in list order, so their certificates appear in the download in that
        /// order.
        /// </summary>
        private readonly IList<ITrustedCertificatesProvider> _certificatesProviders;
        private readonly ILogger<CoreController> _logger;

        private readonly IDeviceService _deviceService;
        private readonly IDeviceMessageMutator _messageMutator;
        
        public CoreController(IList<ITrustedCertificatesProvider> certificatesProviders,
            IDeviceService deviceService, IDeviceMessageMutator messageMutator, ILogger<CoreController> logger)
        {
            _certificatesProviders = certificatesProviders;
            _deviceService = deviceService;
            _messageMutator = messageMutator;
            _logger = logger;
        }

        [HttpGet("{deviceId}/configuration")]
        public async Task<string> GetDeviceConfigurationAsync([FromRoute] long deviceId)
        {
            _logger.LogInformation("Received Get Device Configuration request");
            
            // The V2 DevicesController asks for PasswordVersion.V2 and takes Guid ids; this route
            // stays on V1 with long ids.
            var deviceConfig = await _deviceService.GetDeviceConfiguration(deviceId, PasswordVersion.V1);
            
            return _messageMutator.ConvertWGDeviceConfigurationToString(deviceConfig);
        }

        [HttpGet("{deviceId}/configuration/download")]
        public async Task<IActionResult> DownloadDeviceConfigurationAsync([FromRoute] long deviceId)
        {
            _logger.LogInformation("Received Download Device Configuration request");
            
            var deviceConfig = await _deviceService.GetDeviceConfiguration(deviceId, PasswordVersion.V1);
           
            var content = _messageMutator.ConvertWGDeviceConfigurationToStream(deviceConfig);

            // The octet-stream type plus a filename makes clients save the body as a file; device
            // 42, for example, is sent as "42_config.xml".
            return File(content, "application/octet-stream", BuildConfigurationFilename(deviceId));
        }

        [HttpGet("certificate/download")]
        public async Task<IActionResult> DownloadCertificateAsync()
        {
            _logger.LogInformation("Received Download WG CA Certificate request");
            
            var stream = new MemoryStream();

            var writer = new StreamWriter(stream);
            // SelectMany flattens every provider's certificates into one sequence; with no
            // providers or no certificates the file is empty.
            await writer.WriteAsync(FormatCertificatesForDownload(_certificatesProviders.SelectMany(x => x.GetEncodedCertificates())));
            await writer.FlushAsync();
            
            // Writing leaves the position at the end of the stream, so without rewinding File
            // would send zero bytes.
            stream.Position = 0;
            
            return File(stream, "application/octet-stream", "WGDeviceCA-chain.crt");
        }

        private static string BuildConfigurationFilename(long deviceId)
        {
            return $"{deviceId}_config.xml";
        }

        private static string FormatCertificatesForDownload(IEnumerable<string> values)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string value in values)
            {
                // Each certificate is followed by a line break, so inputs "A" and "B" become "A",
                // newline, "B", newline.
                builder.Append(value).AppendLine();
            }
            return builder.ToString();
        }
    }
}
