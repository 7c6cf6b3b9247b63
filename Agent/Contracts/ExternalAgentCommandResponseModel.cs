/*
 * Reports the outcome of an agent command under an Id. GetSuccess and GetFailure build the two
 * usual shapes, and neither sets the WebRtc or Ratf payloads.
 */
namespace Minotor.Boundary.Agent.Contracts;

public record ExternalAgentCommandResponseModel
{
    public int Id { get; set; }

    public bool Success { get; set; }

    public ErrorModel Error { get; set; }

    public static ExternalAgentCommandResponseModel GetSuccess(int id)
    {
        return new ExternalAgentCommandResponseModel
        {
            Id = id,
            Success = true
        };
    }

    /// <summary>
    /// Error is set only here; GetSuccess leaves it null.
    /// </summary>
    public static ExternalAgentCommandResponseModel GetFailure(int id, ErrorModel error)
    {
        return new ExternalAgentCommandResponseModel
        {
            Id = id,
            Success = false,
            Error = error
        };
    }

    public ExternalAgentWebRtcCommandResponseModel WebRtc { get; set; }

    public ExternalAgentRatfCommandResponseModel Ratf { get; set; }
}
