/*
 * Record of mutable nullable position and motion values, each null until set.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentGeoFixModel
    {
        public double? Lat;
        public double? Lng;
        public double? Speed;
        public double? Bearing;
    }
}
