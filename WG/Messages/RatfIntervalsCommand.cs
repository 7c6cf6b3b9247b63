/*
 * Command with no extra payload that asks a device for its Ratf intervals.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class RatfIntervalsCommand : DeviceCommandMessage
    {
        public RatfIntervalsCommand() : base(DeviceCommandType.RatfIntervals)
        {
        }
    }
}
