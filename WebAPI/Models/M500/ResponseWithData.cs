using Status = Minotor.Boundary.WebAPI.Models.EMAPI.Status;

namespace Minotor.Boundary.WebAPI.Models.M500
{
    /// <summary>
    /// Envelope with a payload; Data is fixed at construction because it is init-only.
    /// </summary>
    public class ResponseWithData<T> : BaseResponse
    {
        public ResponseWithData(T data)
        {
            Data = data;
        }

        public T Data { get; init; }

        /// <summary>
        /// Overloads BaseResponse.Success so callers get the typed envelope with Data filled in.
        /// </summary>
        public static ResponseWithData<T> Success(T data)
        {
            return new ResponseWithData<T>(data)
            {
                Status = Status.Success
            };
        }
    }
}
