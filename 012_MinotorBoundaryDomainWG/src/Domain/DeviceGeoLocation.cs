using System;

namespace Minotor.Boundary.Domain
{
    public struct DeviceGeoLocation
    {
        public DeviceGeoLocation(double latitude, double longitude, DateTime sourceTime)
        {
            Latitude = latitude;
            Longitude = longitude;
            SourceTime = sourceTime;
            Speed = null;
            Bearing = null;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public DateTime SourceTime { get; }

        public double? Speed { get; set; }

        public double? Bearing { get; set; }
    }
}
