/*
 * Body that the API version middleware writes in place of a framework versioning error, serialized
 * under an error key.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public record ApiVersionUnsupportedResponse
{
    public ErrorDetail Error { get; init; } = null!;
}
