/*
 * Describes a firmware build for a device: its identifier, version, URI, and whether it is the
 * latest build.
 */
using System;

namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class DeviceFirmwareResponseModel
    {
        public Guid FirmwareId { get; set; }

        public string? Version { get; set; }

        public string? FirmwareUri { get; set; }

        public bool IsLatest { get; set; }
    }
}
