/*
 * Device response to a Ratf creation: a status and an optional Reid.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class RatfCreateData
    {
        public DeviceResponseStatus Status { get; set; }
        public string? Reid { get; set; }
    }
}
