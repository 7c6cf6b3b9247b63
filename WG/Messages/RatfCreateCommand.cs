/*
 * Command requesting Ratf creation for a start time and an end time; the payload formats both
 * times as text.
 */
using System;

namespace Minotor.Boundary.WG.Messages
{
    public class RatfCreateCommand : DeviceCommandMessage<RatfCreateCommandData>
    {
        public RatfCreateCommand(DateTime startTime, DateTime endTime)
            : base(new RatfCreateCommandData(startTime, endTime))
        {
        }
    }
}
