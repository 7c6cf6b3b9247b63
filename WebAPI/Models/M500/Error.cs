/*
 * One entry in BaseResponse.Errors: a numeric status, a code and a message. Both ServerError
 * factories leave Code null. The one-argument form sets only the status, which defaults to 2, and
 * leaves Message null as well.
 */
namespace Minotor.Boundary.WebAPI.Models.M500
{
    public class Error
    {
        public int Status { get; set; }
        public string Code { get; set; }

        public string Message { get; set; }

        public static Error ServerError(string message, int status)
        {
            return new Error
            {
                Status = status,
                Message = message
            };
        }


        public static Error ServerError(int status = 2)
        {
            return new Error { Status = status };
        }
    }
}
