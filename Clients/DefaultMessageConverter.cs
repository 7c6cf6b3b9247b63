/*
 * Frames grid messages as bytes: a length prefix, then the message type's enum name in UTF-8, then
 * the message serialized to JSON in UTF-8. EncodeMessage builds that frame. The non-generic
 * DecodeMessage splits a frame back into type and body text. The generic DecodeMessage then
 * deserializes that body with the same injected serializer.
 */
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Minotor.Boundary.Clients
{
    public class DefaultMessageConverter : IMessageConverter
    {
        private readonly IJsonSerializer _jsonSerializer;

        public DefaultMessageConverter(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public byte[] EncodeMessage<T>(GridMessageType messageType, T message)
        {
            byte[] typeBytes = Encoding.UTF8.GetBytes(messageType.ToString());
            var messageBytes = Encoding.UTF8.GetBytes(_jsonSerializer.Serialize(message));
            byte[] buffer = new byte[sizeof(int) + typeBytes.Length + messageBytes.Length];
            // The length is made big-endian and its leading zero bytes are skipped, so a 5-byte
            // type name gives [0,0,0,5] and a one-byte prefix of 5; the decoder reads only that
            // single byte.
            byte[] typeLengthBytes = BitConverter.GetBytes(typeBytes.Length);
            if(BitConverter.IsLittleEndian)
            {
                Array.Reverse(typeLengthBytes);
            }

            int firstNonZeroByte = 0;
            while (firstNonZeroByte < typeLengthBytes.Length && typeLengthBytes[firstNonZeroByte] == 0)
            {
                firstNonZeroByte++;
            }

            Buffer.BlockCopy(typeLengthBytes, firstNonZeroByte, buffer, 0, typeLengthBytes.Length - firstNonZeroByte);
            int offset = typeLengthBytes.Length - firstNonZeroByte;
            Buffer.BlockCopy(typeBytes, 0, buffer, offset, typeBytes.Length);

            offset += typeBytes.Length;
            Buffer.BlockCopy(messageBytes, 0, buffer, offset, messageBytes.Length);
            offset += messageBytes.Length;

            // The buffer reserved four prefix bytes, so copying just offset bytes drops the unused
            // tail; for example, a 5-byte name and 10-byte JSON allocate 19 bytes and return 16.
            var returnBytes = new byte[offset];
            Buffer.BlockCopy(buffer, 0, returnBytes, 0, offset);

            return returnBytes;
        }

        public (GridMessageType messageType, string messageBody) DecodeMessage(byte[] buffer)
        {
            if(buffer.Length == 0)
            {
                throw new InvalidDataException("Data buffer is empty");
            }

            // A single-byte length, matching the encoder's prefix for type names shorter than 256
            // bytes; a buffer shorter than the stated length makes the copy below throw.
            var messageTypeLength = buffer[0];
            if(messageTypeLength == 0)
            {
                throw new InvalidDataException("Length of message type in data buffer is zero");
            }

            byte[] messageTypeBuffer = new byte[messageTypeLength];
            Buffer.BlockCopy(buffer, 1, messageTypeBuffer, 0, messageTypeLength);

            
            string messageTypeString = Encoding.UTF8.GetString(messageTypeBuffer);
            // This Enum.TryParse overload is case-sensitive and also accepts numeric strings.
            if(!Enum.TryParse(messageTypeString, out GridMessageType messageType))
            {
                throw new GridSessionException($"Unknown grid message type {messageTypeString}");
            }

            int offset = messageTypeLength + 1;
            // The body runs to the first zero byte or the buffer end, so zero padding after the
            // JSON is left out.
            while(offset < buffer.Length && buffer[offset] != 0)
            {
                offset++;
            }

            byte[] messageBodyBuffer = new byte[offset - messageTypeLength - 1];
            Buffer.BlockCopy(buffer, messageTypeLength + 1, messageBodyBuffer, 0, offset - messageTypeLength - 1);
            string messageBody = Encoding.UTF8.GetString(messageBodyBuffer);

            return (messageType, messageBody);
        }

        public (GridMessageType messageType, T message) DecodeMessage<T>(byte[] buffer)
        {
            var (messageType, messageBody) = DecodeMessage(buffer);

            return (messageType, _jsonSerializer.Deserialize<T>(messageBody));
        }
    }
}
