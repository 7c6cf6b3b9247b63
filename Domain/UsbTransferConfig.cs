/*
 * Holds a single USB transfer switch, false until set.
 */
namespace Minotor.Boundary.Domain
{
    public class UsbTransferConfig
    {
        public bool Enabled { get; set; }
    }
}
