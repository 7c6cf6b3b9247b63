/*
 * Camera and microphone fields common to live-streaming device payloads; either may be null.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.WG.Messages
{
    public class BaseLiveStreamingData
    {
        public string? Camera { get; set; }
        public IList<string>? Mics { get; set; }
    }
}
