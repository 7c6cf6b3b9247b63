/*
 * Holds a WebRTC SDP answer with one camera name and microphone names.
 */
namespace Minotor.Boundary.Agent.Contracts;

public record ExternalAgentWebRtcCommandModel(
    string SdpAnswer,
    string CameraName,
    IList<string> MicNames
);
