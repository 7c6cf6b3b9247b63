/*
 * Settings for one vehicle microphone: custom name, mute and unmute behaviour, and recording mode.
 */
using Minotor.Boundary.DeviceConfig.Enums;

namespace Minotor.Boundary.DeviceConfig.Vehicles;

public class Mic
{
    public string CustomMicName { get; init; }
    public bool CanMute { get; init; }
    public MicRecording Recording { get; init; }
    public bool UnmuteOnRecording { get; init; }
}
