/*
 * Reports a metric's identifier and its upload status as the domain AssetStatus enum.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class UploadMetricResponseModel
    {
        public string? MetricId { get; set; }

        public AssetStatus Status { get; set; }
    }
}
