/*
 * Shared shape of a device hardware component: a name, a power flag, and required recording and
 * live-streaming blocks, each wrapping a status with a timestamp and optional reason text.
 */
using System.ComponentModel.DataAnnotations;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class DeviceHardwareComponentModel
{
    [Required]
    public string Name { get; set; } = null!;

    [Required]
    public bool IsOn { get; set; }

    [Required]
    public RecordingModel Recording { get; set; } = null!;

    [Required]
    public LiveStreamingModel LiveStreaming { get; set; } = null!;
}

/// <summary>
/// Recording and live streaming each wrap their status in a block of its own.
/// </summary>
public class RecordingModel
{
    [Required]
    public RecordingStatusModel Status { get; set; } = null!;
}

public class RecordingStatusModel
{
    [Required]
    public bool IsActive { get; set; }

    [Required]
    public DateTime Time { get; set; }

    public string? Reason { get; set; }
}


public class LiveStreamingModel
{
    [Required]
    public LiveStreamingStatusModel Status { get; set; } = null!;
}

/// <summary>
/// IsCapable and IsActive are separate flags; ErrorReason is optional, like Reason on the recording
/// status.
/// </summary>
public class LiveStreamingStatusModel
{
    [Required]
    public bool IsCapable { get; set; }

    [Required]
    public bool IsActive { get; set; }

    [Required]
    public DateTime Time { get; set; }

    public string? ErrorReason { get; set; }
}
