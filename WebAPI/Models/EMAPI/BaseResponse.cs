/*
 * Common response envelope: Success gives a body with only its status set, while each Error
 * overload builds a one-slot Errors array and fills slot zero through Error.ServerError.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class BaseResponse
{
    public string CorrelationId { get; set; } = null!;

    public Status Status { get; set; }

    public Links Links { get; set; } = null!;

    public Meta Meta { get; set; } = null!;

    public Error[] Errors { get; set; } = null!;

    /// <summary>
    /// Only Status is set; Errors, Links, Meta and CorrelationId stay null.
    /// </summary>
    public static BaseResponse Success()
    {
        return new BaseResponse { Status = Status.Success };
    }

    public static BaseResponse Error(string message, int status)
    {
        var response = CreateSimpleErrorResponse();
        response.Errors[0] = Minotor.Boundary.WebAPI.Models.EMAPI.Error.ServerError(message, status);
        return response;
    }

    public static BaseResponse Error(int status)
    {
        var response = CreateSimpleErrorResponse();
        response.Errors[0] = Minotor.Boundary.WebAPI.Models.EMAPI.Error.ServerError(status);
        return response;
    }

    /// <summary>
    /// Uses status 2, the same value Error.ServerError takes by default.
    /// </summary>
    public static BaseResponse Error()
    {
        var response = CreateSimpleErrorResponse();
        response.Errors[0] = Minotor.Boundary.WebAPI.Models.EMAPI.Error.ServerError(2);
        return response;
    }

    /// <summary>
    /// Shared by the three Error overloads, each of which writes index 0 before returning the
    /// response.
    /// </summary>
    private static BaseResponse CreateSimpleErrorResponse()
    {
        return new BaseResponse
        {
            Status = Status.Error,
            Errors = new Error[1]
        };
    }
}
