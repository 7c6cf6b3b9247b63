/*
 * Device SDP offer payload; the offer handler rejects a null SdpOffer.
 */
using Minotor.Boundary.Agent.Contracts;
using Newtonsoft.Json;

namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingSdpOfferData : BaseLiveStreamingData
    {
        public string? SdpOffer { get; set; }
    }
}
