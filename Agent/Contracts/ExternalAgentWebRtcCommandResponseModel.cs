/*
 * Returns a WebRTC SDP offer string in a command response.
 */
namespace Minotor.Boundary.Agent.Contracts;

public record ExternalAgentWebRtcCommandResponseModel(
    string SdpOffer
    );
