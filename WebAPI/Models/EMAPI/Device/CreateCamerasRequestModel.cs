/*
 * Camera report from a device, checked through DataAnnotations: the time, device and camera list
 * are required, while location, statistics and microphones may be omitted.
 */
using System.ComponentModel.DataAnnotations;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class CreateCamerasRequestModel
{
    [Required]
    public DateTime CurrentTime { get; set; }

    public Guid DeviceId { get; set; }

    [Required]
    public DeviceModel Device { get; set; } = null!;

    public GeoLocationModel? GeoLocation { get; set; }

    public DeviceStatisticsModel? DeviceStatistics { get; set; }

    [Required]
    public IList<CameraModel> Cameras { get; set; } = null!;

    public IList<MicrophoneModel>? Mics { get; set; }
}

/// <summary>
/// Adds nothing to the shared hardware component shape.
/// </summary>
public class CameraModel : DeviceHardwareComponentModel
{
}

/// <summary>
/// Microphones add only a mute flag to the shared component shape.
/// </summary>
public class MicrophoneModel : DeviceHardwareComponentModel
{
    [Required]
    public bool IsMuted { get; set; }
}
