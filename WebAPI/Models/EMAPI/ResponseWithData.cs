/*
 * Envelope carrying a payload; Success also sets Status, while the constructor alone leaves Status
 * at the enum default.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class ResponseWithData<T> : BaseResponse
{
    public ResponseWithData(T data)
    {
        Data = data;
    }
    public static ResponseWithData<T> Success(T data)
    {
        return new ResponseWithData<T>(data) { Status = Status.Success };
    }

    public T Data { get; init; }
}
