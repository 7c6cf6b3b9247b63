/*
 * Device building blocks reused by several request envelopes: identity by serial number and type,
 * battery and signal statistics as integers, and a geographic point.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class DeviceModel
{
    public string SerialNumber { get; set; } = null!;

    public DeviceType Type { get; set; }
}

public class DeviceStatisticsModel
{
    public int BatteryLevel { get; set; }

    public int CellularSignalStrength { get; set; }
}

/// <summary>
/// Coordinates are doubles; Source and SourceTime record which kind of source gave the point and
/// when.
/// </summary>
public class GeoLocationModel
{
    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public GeoLocationSource Source { get; set; }

    public DateTime SourceTime { get; set; }
}
