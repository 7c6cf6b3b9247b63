/*
 * Encodes typed grid messages to frame bytes and decodes frames into their type plus a raw or
 * typed body.
 */
using Minotor.Boundary.Clients.Messages;

namespace Minotor.Boundary.Clients
{
    public interface IMessageConverter
    {
        byte[] EncodeMessage<T>(GridMessageType messageType, T message);

        (GridMessageType messageType, string messageBody) DecodeMessage(byte[] buffer);

        (GridMessageType messageType, T message) DecodeMessage<T>(byte[] buffer);
    }
}
