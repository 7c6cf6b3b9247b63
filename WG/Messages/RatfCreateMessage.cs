/*
 * Device message carrying the Ratf creation result; Data may be null.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class RatfCreateMessage : BaseDeviceMessage
    {
        public RatfCreateData? Data { get; set; }
    }
}
