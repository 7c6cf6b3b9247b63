/*
 * Upload result: the metric id, which may be null, and its asset status.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class UploadMetricResponseModel
{
    public string? MetricId { get; set; }

    public AssetStatus Status { get; set; }
}
