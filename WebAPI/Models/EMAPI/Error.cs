/*
 * Single error entry; both ServerError factories leave Code null, the one without a message also
 * leaves Message null, and the status defaults to 2.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class Error
{
    public int Status { get; set; }

    public string Code { get; set; } = null!;

    public string Message { get; set; } = null!;

    public static Error ServerError(string message, int status)
    {
        return new()
        {
            Status = status,
            Message = message
        };
    }

    public static Error ServerError(int status = 2)
    {
        return new()
        {
            Status = status
        };
    }
}
