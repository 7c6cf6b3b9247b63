/*
 * Problem description in which every field is an optional string, Status included.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class ProblemDetails
{
    public string? Type { get; set; }

    public string? Title { get; set; }

    public string? Status { get; set; }

    public string? Detail { get; set; }

    public string? Instance { get; set; }
}
