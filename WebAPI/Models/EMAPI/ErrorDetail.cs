/*
 * Code and message pair that the API version middleware fills from the framework error.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public record ErrorDetail
{
    public string Code { get; init; } = null!;

    public string Message { get; init; } = null!;
}
