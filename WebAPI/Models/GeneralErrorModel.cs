/*
 * Error with a code, a message, a key and an argument list, all set by the caller.
 */
namespace Minotor.Boundary.WebAPI.Models;

public class GeneralErrorModel
{
    public GeneralErrorCode ErrorCode { get; set; }

    public string ErrorMessage { get; set; }

    public string ErrorKey { get; set; }

    public string[] ErrorArgs { get; set; }
}
