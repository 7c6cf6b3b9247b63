/*
 * Live streaming transports a session can name: Tcp, Webrtc or VMEX.
 */
namespace Minotor.Boundary.WG.Messages
{
    public enum LiveStreamingProtocol
    {
        Tcp,
        Webrtc,
        VMEX
    }
}
