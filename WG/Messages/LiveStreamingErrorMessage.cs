/*
 * Device message type that carries LiveStreamingErrorData; it adds no members of its own.
 */
using Newtonsoft.Json;

namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingErrorMessage : LiveStreamingMessageBase<LiveStreamingErrorData>
    {
    }
}
