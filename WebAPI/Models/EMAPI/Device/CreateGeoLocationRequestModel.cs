/*
 * Location report with the same device envelope as the other device requests but no validation
 * attributes.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;
public class CreateGeoLocationRequestModel
{
    public DateTime CurrentTime { get; set; }

    public DeviceModel Device { get; set; } = null!;

    public GeoLocationModel? GeoLocation { get; set; }

    public DeviceStatisticsModel? DeviceStatistics { get; set; }
}
