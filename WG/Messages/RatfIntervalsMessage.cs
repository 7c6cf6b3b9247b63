/*
 * Device message carrying the reported Ratf intervals; Data may be null.
 */
using Minotor.Boundary.Agent.Contracts;

namespace Minotor.Boundary.WG.Messages
{
    public class RatfIntervalsMessage : BaseDeviceMessage
    {
        public RatfIntervalData? Data { get; set; }
    }
}
