/*
 * Turns a device's raw JSON text into a typed message and checks that it belongs to the session
 * before passing it on. The public HandleAsync deserializes into T and rejects a null result. It
 * then compares the message's DeviceId with the session's registered device id. The typed overload
 * that subclasses implement runs only after both checks pass.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public abstract class GenericMessageHandlerBase<T> : IDeviceMessageHandler where T : BaseDeviceMessage
    {
        private readonly IJsonSerializer _jsonSerializer;

        protected GenericMessageHandlerBase(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public Task HandleAsync(string content, DeviceSession deviceSession)
        {
            var message = _jsonSerializer.Deserialize<T>(content);
            if (message == null)
            {
                throw new DataException($"Unable to deserialize message of type {typeof(T).Name} from: {content}");
            }

            // Only DeviceId is compared; AgencyId is not checked against the session.
            if (message.DeviceId != deviceSession.DeviceRegistration.DeviceId)
            {
                throw new DeviceSessionException(
                    $"Device '{deviceSession.Did}' provided invalid session id '{message.DeviceId}' in message of type '{message.Type}'");
            }

            return HandleAsync(message, deviceSession);
        }
        
        protected abstract Task HandleAsync(T message, DeviceSession deviceSession);
    }
}
