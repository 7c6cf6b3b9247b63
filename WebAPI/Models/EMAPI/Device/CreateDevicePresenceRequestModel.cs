/*
 * Presence report from a device: the envelope carries the time, the device, optional statistics
 * and location, and a location policy flag, and the required Presence block holds the user
 * presence state and the officer.
 */
using System.ComponentModel.DataAnnotations;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class CreateDevicePresenceRequestModel
{
    [Required]
    public DateTime CurrentTime { get; set; }

    public Guid DeviceId { get; set; }

    [Required]
    public DeviceModel Device { get; set; } = null!;

    public DeviceStatisticsModel? DeviceStatistics { get; set; }

    [Required]
    public bool GeoLocationPolicy { get; set; }

    public GeoLocationModel? GeoLocation { get; set; }

    [Required]
    public DevicePresenceModel Presence { get; set; } = null!;
}

/// <summary>
/// Presence entry; its SourceTime is kept apart from the request's CurrentTime.
/// </summary>
public class DevicePresenceModel
{
    [Required]
    public DateTime SourceTime { get; set; }

    [Required]
    public UserPresence UserPresence { get; set; }

    [Required]
    public DevicePresenceOfficerModel Officer { get; set; } = null!;
}

/// <summary>
/// Officer fields carry no validation attributes, so model validation does not reject a missing
/// name or email.
/// </summary>
public class DevicePresenceOfficerModel
{
    public string Name { get; set; } = null!;

    public string Email { get; set; } = null!;

    public Guid Guid { get; set; }
}
