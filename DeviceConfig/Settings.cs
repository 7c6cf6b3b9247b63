/*
 * Read-only settings snapshot; EmapiServerPublicUri is not a constructor parameter and stays null
 * unless set in an object initializer, which makes PublicUriBuilder throw when it needs that
 * fallback.
 */
using System;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig;

public class Settings(
    Uri deviceServerPublicUri,
    bool usbTransferEnabled,
    VmaSecurityMode deviceSecurityMode
)
{
    public Uri DeviceServerPublicUri { get; } = deviceServerPublicUri;
    public Uri EmapiServerPublicUri { get; init; }
    public bool UsbTransferEnabled { get; } = usbTransferEnabled;
    public VmaSecurityMode DeviceSecurityMode { get; } = deviceSecurityMode;
}
