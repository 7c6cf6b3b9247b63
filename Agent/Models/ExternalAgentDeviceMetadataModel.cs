/*
 * Record holding optional operator metadata and a nullable reassign flag.
 */
using Minotor.Boundary.DeviceConfig;

namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentDeviceMetadataModel {
    public DeviceOperatorMetadata? Operator { get; set; }
    public bool? Reassign { get; set; }
}
