/*
 * Defines the common envelope for M500 responses: a correlation id, a status (the EMAPI Status
 * enum through the alias), optional links and meta, and an error array. Success leaves Errors
 * null. Each error factory starts from CreateSimpleErrorResponse, which gives Status Error and a
 * one-slot array, and then fills slot 0.
 */
using Status = Minotor.Boundary.WebAPI.Models.EMAPI.Status;

namespace Minotor.Boundary.WebAPI.Models.M500
{
    public class BaseResponse
    {

        /// <summary>
        /// None of the factories here sets CorrelationId, so it stays null unless the caller
        /// assigns it.
        /// </summary>
        public string CorrelationId { get; set; }
        public Status Status { get; set; }

        public Links? Links { get; set; }

        public Meta? Meta { get; set; }

        public Error[]? Errors { get; set; }

        public static BaseResponse Success()
        {
            return new BaseResponse
            {
                Status = Status.Success
            };
        }

        /// <summary>
        /// Error("timeout", 504) yields Status Error with Errors[0] = { Status 504, Message
        /// "timeout" } and a null Code.
        /// </summary>
        public static BaseResponse Error(string message, int status)
        {
            var response = CreateSimpleErrorResponse();
            response.Errors[0] = Models.M500.Error.ServerError(message, status);
            return response;
        }

        public static BaseResponse Error(int status)
        {
            var response = CreateSimpleErrorResponse();
            response.Errors[0] = Models.M500.Error.ServerError(status);
            return response;
        }

        /// <summary>
        /// Uses status 2, the same value as Error.ServerError's default parameter.
        /// </summary>
        public static BaseResponse Error()
        {
            var response = CreateSimpleErrorResponse();
            response.Errors[0] = Models.M500.Error.ServerError(2);
            return response;
        }

        /// <summary>
        /// The array has one null slot, which each caller must fill at index 0 before returning the
        /// response.
        /// </summary>
        private static BaseResponse CreateSimpleErrorResponse()
        {
            return new BaseResponse()
            {
                Status = Status.Error,
                Errors = new Error[1]
            };
        }
    }
}
