/*
 * Immutable record pairing a device file with its import file; Size may be null.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentFileElementModel(
        string DeviceFile,
        string ImportFile,
        long? Size
    );
}
