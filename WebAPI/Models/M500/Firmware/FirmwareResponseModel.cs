/*
 * Describes a firmware build: its identifier, the domain device type it targets, its version and
 * URI, and whether it is the latest build.
 */
using System;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.Firmware
{
    public class FirmwareResponseModel
    {
        public Guid FirmwareId { get; set; }

        public DeviceType DeviceType { get; set; }

        public string? Version { get; set; }

        public string? FirmwareUri { get; set; }

        public bool IsLatest { get; set; }
    }
}
