/*
 * Handles an SDP offer from a device. The offer must be present, and it is forwarded to the
 * session's command controller as a WebRTC response model.
 */
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public class LiveStreamingSdpOfferHandler: LiveStreamingMessageHandlerBase<LiveStreamingSdpOfferMessage, LiveStreamingSdpOfferData>
    {
        public LiveStreamingSdpOfferHandler(IJsonSerializer jsonSerializer, ILogger<LiveStreamingSdpOfferHandler> logger) : base(jsonSerializer, logger)
        {
        }

        protected override System.Threading.Tasks.Task HandleAsync(LiveStreamingSdpOfferMessage message, DeviceSession deviceSession)
        {
            // Here a missing Data is an error, not a call to the parameterless Process. This throw
            // comes before the base try block, so it is not wrapped in a LiveStreamingException.
            if (message.Data == null)
            {
                throw new DataIntegrityException("SDP Offer has no data");
            }

            return base.HandleAsync(message, deviceSession);
        }

        protected override void Validate(LiveStreamingSdpOfferData data)
        {
            if (data.SdpOffer == null)
            {
                throw new DataIntegrityException("SDP Offer value is undefined");
            }
        }
        
        protected override ExternalAgentWebRtcCommandResponseModel? ToWebRtc(LiveStreamingSdpOfferData data) 
            => new ExternalAgentWebRtcCommandResponseModel(data.SdpOffer!);
    }
}
