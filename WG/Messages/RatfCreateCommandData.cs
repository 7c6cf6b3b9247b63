/*
 * Ratf-create payload that holds the start and end times as strings formatted in the invariant
 * culture.
 */
using System;
using System.Globalization;

namespace Minotor.Boundary.WG.Messages
{
    public class RatfCreateCommandData : DeviceCommandData
    {
        /// <summary>
        /// The trailing Z is a literal character; DateTime.Kind is not checked or converted, so
        /// values must already be UTC for the Z to be true.
        /// </summary>
        public const string DefaultDateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
        public RatfCreateCommandData(DateTime startTime, DateTime endTime) : base(DeviceCommandType.RatfCreate)
        {
            StartTime = startTime.ToString(DefaultDateTimeFormat, CultureInfo.InvariantCulture);
            EndTime = endTime.ToString(DefaultDateTimeFormat, CultureInfo.InvariantCulture);
        }
        
        public string StartTime { get; }
        public string EndTime { get; }
    }
}
