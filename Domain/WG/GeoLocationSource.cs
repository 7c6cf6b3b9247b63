/*
 * Where a geolocation came from; Unknown is the zero default value.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum GeoLocationSource
    {
        Unknown,
        Gps,
        Network,
        Manual
    }
}
