/*
 * Immutable position fix for a device. It holds latitude, longitude and the time of the source
 * reading, plus optional speed and bearing that stay null when not passed to the constructor.
 */
using System;

namespace Minotor.Boundary.Domain
{
    public struct DeviceGeoLocation
    {
        public DeviceGeoLocation(double latitude, double longitude, DateTime sourceTime, double? speed = null, double? bearing = null)
        {
            Latitude = latitude;
            Longitude = longitude;
            SourceTime = sourceTime;
            Speed = speed;
            Bearing = bearing;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public DateTime SourceTime { get; }

        public double? Speed { get; }

        public double? Bearing { get; }
    }
}
