/*
 * AutoMapper profile that builds Settings from a stored settings record by parsing its JSON
 * columns. The web server config is required, while the USB transfer and VMA security configs are
 * optional. The device public URI comes from the first public address tagged DEVICE. The EMAPI URI
 * comes from an EMAPI public address, or else from the device address with the EMAPI listen port.
 * FirmwareSettings is mapped by member-name convention.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Serialization;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public class SettingsMappingProfile : Profile
    {
        /// <summary>
        /// Tags matched against each address's Functions list to find the EMAPI or device entries.
        /// </summary>
        private const string EmapiFunction = "EMAPI";
        private const string DeviceFunction = "DEVICE";

        public SettingsMappingProfile(
            IJsonSerializer jsonSerializer)
        {
            CreateMap<SettingsRecord, Settings>()
                .ConstructUsing((src, _) =>
                {
                    var webServerConfig = jsonSerializer.Deserialize<WebServerConfig>(src.WebServerConfig);

                    // A config that deserializes to null stops the mapping with a
                    // SerializationException rather than producing partial Settings.
                    if (webServerConfig == null)
                    {
                        throw new SerializationException("Unable to deserialize WebServerConfig");
                    }

                    // A missing or empty USB config means transfers are disabled; a present but
                    // unparseable one throws.
                    var usbFileTransferEnabled = false;
                    if (!string.IsNullOrEmpty(src.UsbTransferConfig))
                    {
                        var usbFileTransferConfig = jsonSerializer.Deserialize<UsbTransferConfig>(src.UsbTransferConfig);

                        if (usbFileTransferConfig == null)
                        {
                            throw new SerializationException("Unable to deserialize UsbTransferConfig");
                        }

                        usbFileTransferEnabled = usbFileTransferConfig.Enabled;
                    }

                    // The mode stays Normal unless the config is enabled and carries a
                    // ClientStrictness; an enabled config with no strictness also keeps Normal.
                    var vmaSecurityMode = VmaSecurityMode.Normal;
                    if (!string.IsNullOrEmpty(src.VmaSecurityConfig))
                    {
                        var vmaSecurityConfig = jsonSerializer.Deserialize<VmaSecurityConfig>(src.VmaSecurityConfig);

                        if (vmaSecurityConfig == null)
                        {
                            throw new SerializationException("Unable to deserialize VmaSecurityConfig");
                        }

                        if (vmaSecurityConfig is { Enabled: true })
                        {
                            if (vmaSecurityConfig.ClientStrictness is not null)
                            {
                                vmaSecurityMode = vmaSecurityConfig.ClientStrictness.Value;
                            }
                        }
                    }

                    // The device URI is null when no DEVICE public address has a URL.
                    return new Settings(GetDevicePublicUri(webServerConfig), usbFileTransferEnabled, vmaSecurityMode)
                    {
                        EmapiServerPublicUri = GetEmapiPublicUri(webServerConfig)  // Optional
                    };
                });

            CreateMap<SettingsRecord, FirmwareSettings>();
        }

        private static Uri? GetEmapiPublicUri(WebServerConfig webServerConfig)
        {
            // EMAPI config is optional
            var emapiPublicAddress = webServerConfig.PublicAddresses.FirstOrDefault(x => x.Functions.Contains(EmapiFunction));
            // Only the first EMAPI entry is checked; if its Url is null, the device-based fallback
            // is used.
            if (emapiPublicAddress?.Url != null)
            {
                return new Uri(emapiPublicAddress.Url);
            }

            // The NVR might not be configured to have a separate EMAPI server.
            // If so, assume that the emapi server is what we configured as the device server, but using the ports dictated by the LISTEN config
            var devicePublicAddress = webServerConfig.PublicAddresses.FirstOrDefault(x => x.Functions.Contains(DeviceFunction));
            if (devicePublicAddress?.Url != null)
            {
                // This throws DataIntegrityException when there is no EMAPI listen address, so a
                // DEVICE public address without an EMAPI listen entry fails the whole mapping
                // instead of yielding null.
                var emapiListenAddress = GetListenAddress(webServerConfig, EmapiFunction);
                var deviceAddressPublic = new Uri(devicePublicAddress.Url);

                // Example: a device public URL with scheme https and host h, plus an EMAPI listen
                // port 8443, gives https, host h, port 8443; the public URL's own port is
                // discarded.
                return new UriBuilder
                {
                    Host = deviceAddressPublic.Host,
                    Port = emapiListenAddress.Port,
                    Scheme = deviceAddressPublic.Scheme
                }.Uri;
            }

            // Reached only when neither the first EMAPI entry nor the first DEVICE entry has a
            // URL.
            return null;  // Both are optional
        }

        private static Uri? GetDevicePublicUri(WebServerConfig webServerConfig)
        {
            var address = webServerConfig.PublicAddresses.FirstOrDefault(
                x => x.Functions.Contains(DeviceFunction));
            // The first DEVICE entry decides the result: if its Url is null, null is returned even
            // when a later DEVICE entry has one.
            return address?.Url is null ? null : new Uri(address.Url);
        }

        private static WebServerConfig.ListenAddress GetListenAddress(
            WebServerConfig webServerConfig, string function)
        {
            // The first listen address carrying the function wins.
            var listenAddress = webServerConfig.ListenAddresses.FirstOrDefault(
                x => x.Functions.Contains(function));

            if (listenAddress == null)
            {
                throw new DataIntegrityException(
                    $"Web server config has no {function} Listen address URL");
            }

            return listenAddress;
        }
    }
}
