/*
 * Handles live-streaming error reports from a device by passing the error data straight to the
 * session's command controller, without turning it into a WebRTC response.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public class LiveStreamingErrorHandler : LiveStreamingMessageHandlerBase<LiveStreamingErrorMessage, LiveStreamingErrorData>
    {
        public LiveStreamingErrorHandler(IJsonSerializer jsonSerializer, ILogger<LiveStreamingErrorHandler> logger) : base(jsonSerializer, logger)
        {
        }

        protected override void Validate(LiveStreamingErrorData data)
        {
            base.Validate(data);
            
            // After the base checks, at least one of Message or SourceType must be set; if both
            // are null, the message is rejected.
            if (data.Message == null && data.SourceType == null)
            {
                throw new DataIntegrityException("Neither error message nor source type defined");
            }
        }

        protected override void Process(ILiveStreamingCommandController commandController, LiveStreamingErrorData data) 
            => commandController.Process(data);

        /// <summary>
        /// A message with no Data still reaches the controller, as an empty LiveStreamingErrorData.
        /// </summary>
        protected override void Process(ILiveStreamingCommandController commandController)
            => commandController.Process(new LiveStreamingErrorData());
    }
}
