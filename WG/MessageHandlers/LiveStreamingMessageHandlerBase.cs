/*
 * Shared pipeline for typed live-streaming device messages, which runs after the generic
 * deserialize-and-session check. A message with Data is validated and then passed to the session's
 * command controller, by default after conversion through ToWebRtc. A message without Data runs
 * the parameterless Process instead. Subclasses change what reaches the controller by overriding
 * Validate, ToWebRtc or either Process overload. Every failure inside the try is rethrown as a
 * LiveStreamingException that names the message type.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Exceptions;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public abstract class LiveStreamingMessageHandlerBase<TMessage, TData> : GenericMessageHandlerBase<TMessage> 
        where TMessage : LiveStreamingMessageBase<TData>
        where TData : BaseLiveStreamingData
    {
        private readonly ILogger<LiveStreamingMessageHandlerBase<TMessage, TData>> _logger;

        protected LiveStreamingMessageHandlerBase(IJsonSerializer jsonSerializer,
            ILogger<LiveStreamingMessageHandlerBase<TMessage, TData>> logger) : base(jsonSerializer)
        {
            _logger = logger;
        }

        protected override Task HandleAsync(TMessage message, DeviceSession deviceSession)
        {
            _logger.LogDebug($"Handling payload of device LiveStreaming message of type {message.Type} for agency '{message.AgencyId}' and device '{message.DeviceId}'...");

            try
            {
                if (message.Data != null)
                {
                    Validate(message.Data);
                    Process(deviceSession.LiveStreamingCommandController, message.Data);
                }
                else
                {
                    Process(deviceSession.LiveStreamingCommandController);
                }
            }
            catch (LiveStreamingException ex)
            {
                // A LiveStreamingException is rebuilt with the message type added to its text;
                // only its Message text carries over, and it is not kept as the inner exception.
                throw new LiveStreamingException($"Failed to process device LiveStreaming message of type '{message.Type}': {ex.Message}");
            }
            catch (Exception ex)
            {
                // Any other exception is kept as the inner exception of a new
                // LiveStreamingException.
                throw new LiveStreamingException($"Failed to process device LiveStreaming message of type '{message.Type}'", ex);
            }

            return Task.CompletedTask;
        }

        protected virtual void Validate(TData data)
        {
        }

        protected virtual void Process(ILiveStreamingCommandController controller, TData data)
        {
            controller.Process(ToWebRtc(data));
        }
        
        protected virtual void Process(ILiveStreamingCommandController controller)
        {
            // The cast selects the Process overload that takes the WebRTC response model, and null
            // is passed to it.
            controller.Process((ExternalAgentWebRtcCommandResponseModel?)null);
        }

        protected virtual ExternalAgentWebRtcCommandResponseModel? ToWebRtc(TData data) => null;
    }
}
