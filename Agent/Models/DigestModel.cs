/*
 * Digest value and type; region and source default to FILE and ORIGINAL.
 */
namespace Minotor.Boundary.Agent.Models;

public record DigestModel(
    string Digest,
    DigestType Type,
    DigestedRegion Region = DigestedRegion.FILE,
    DigestedSource Source = DigestedSource.ORIGINAL);
