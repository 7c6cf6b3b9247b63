/*
 * A device connection seen at three levels: raw bytes, text, and typed device messages and
 * commands. State shows whether the socket is still usable. Typed receive and send are limited to
 * the device message base types.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Device WebSocket connection carrying device messages and commands
    /// </summary>
    public interface IWebSocketSession : IDisposable
    {
        WebSocketState State { get; }

        Task<byte[]> ReceiveDataAsync(CancellationToken cancellationToken);

        Task SendDataAsync(byte[] data, CancellationToken cancellationToken);

        Task<string> ReceiveTextAsync(CancellationToken cancellationToken);

        Task SendTextAsync(string value, CancellationToken cancellationToken);

        Task<T> ReceiveMessageAsync<T>(CancellationToken cancellationToken = default) where T : BaseDeviceMessage;

        Task SendMessageAsync<TData>(DeviceCommandMessage<TData> message, CancellationToken cancellationToken = default) where TData : DeviceCommandData;

        /// <summary>
        /// With no argument, the socket is closed with a normal-closure status.
        /// </summary>
        Task CloseAsync(WebSocketCloseStatus closeStatus = WebSocketCloseStatus.NormalClosure);
    }
}
