/*
 * Positional record holding one microphone's mute, recording and streaming state.
 */
namespace Minotor.Boundary.Agent.Models
{
	public record ExternalAgentDeviceMicrophoneModel(
			string Name, bool Muted,
			DeviceRecordingState RecordingState,
			DeviceStreamState StreamingState, bool StreamingActive
			);
}
