/*
 * Error report sent to the grid as BOUNDARY_ERROR; the only constructor takes the error type and
 * details, so both are given when the message is created.
 */
using Minotor.Boundary.Services;

namespace Minotor.Boundary.Clients.Messages
{
    public class ErrorMessage : GridMessageBase
    {
        public ErrorMessage(ErrorType errorType, string errorDetails)
        {
            ErrorType = errorType;
            ErrorDetails = errorDetails;
        }

        public ErrorType ErrorType { get; set; }

        public string ErrorDetails { get; set; }

        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_ERROR;
    }
}
