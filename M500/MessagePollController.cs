/*
 * Reads text messages from a device's WebSocket session in a recurring loop and dispatches each
 * one. Content the ping/pong handler accepts goes to that handler; anything else is deserialized
 * as a BaseDeviceMessage, whose Type picks a handler from the factory. One CancellationTokenSource
 * per PollAsync call is shared by the receive, the ping/pong work and RecurrentTask.RunAsync, and
 * cancelling it ends polling. A WebSocketException, or a receive timeout while the last ping is
 * older than the pong timeout, sends the session to the failure handler and cancels the token.
 * Other errors are only logged.
 */
using Minotor.Boundary.M500.Messages;
using Minotor.Boundary.M500.Serialization;
using Microsoft.Extensions.Logging;
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Utils;

namespace Minotor.Boundary.M500
{
    public class MessagePollController : IMessagePollController
    {
        /// <summary>
        /// Zero milliseconds becomes TimeSpan.Zero as the interval given to RecurrentTask.RunAsync.
        /// </summary>
        public const int DefaultPollInterval = 0;
        /// <summary>
        /// 15 000 ms serves twice: as the limit for each receive and as the largest allowed age of
        /// the last ping.
        /// </summary>
        public const int DefaultPongTimeout = 15 * 1000;

        private readonly DeviceMessageHandlerFactory _messageHandlerFactory;
        private readonly IDeviceSessionFailureHandler _deviceSessionFailureHandler;

        private readonly IJsonSerializer _jsonSerializer;
        private readonly ILogger<MessagePollController> _logger;
        private readonly int _pollInterval;
        private readonly int _pongTimeout;

        public MessagePollController(
            DeviceMessageHandlerFactory messageHandlerFactory, 
            IDeviceSessionFailureHandler deviceSessionFailureHandler,
            IJsonSerializer jsonSerializer,
            ILogger<MessagePollController> logger,
            int pollInterval = DefaultPollInterval,
            int pongTimeout = DefaultPongTimeout)
        {
            _messageHandlerFactory = messageHandlerFactory;
            _deviceSessionFailureHandler = deviceSessionFailureHandler;
            _jsonSerializer = jsonSerializer;
            _logger = logger;
            _pollInterval = pollInterval;
            _pongTimeout = pongTimeout;
        }

        public Task PollAsync(DeviceSession deviceSession)
        {
            // PollAsync is not async, so an unbound session throws straight to the caller before
            // any loop or token exists.
            var webSocketSession = deviceSession.WebSocketSession;
            if (webSocketSession == null)
                throw new DeviceSessionException($"Session of device with s/n '{deviceSession.Device.SerialNumber}' is not bound to WebSocket session");
            // Created once per poll and reused by every iteration, so LastPingTime carries across
            // iterations.
            var pingPongHandler = _messageHandlerFactory.CreatePingPongHandler(webSocketSession);
            var cancellationTokenSource = new CancellationTokenSource();
            Task<string> pendingReceive = null;
            return RecurrentTask.RunAsync(async () =>
            {
                try
                {
                    // A receive longer than _pongTimeout raises TimeoutException instead of
                    // blocking the loop; it stays pending and the next iteration awaits it again,
                    // since a socket takes one receive at a time.
                    pendingReceive ??= webSocketSession.ReceiveTextAsync(cancellationTokenSource.Token);
                    string content = await AsyncUtils.RunWithTimeout(pendingReceive, _pongTimeout);
                    // Cleared only once a result arrives, so the next iteration starts a new
                    // receive.
                    pendingReceive = null;
                    if (pingPongHandler.CanHandle(content))
                    {
                        // Ping/pong handling is awaited inside the loop. A failure rethrown by the
                        // continuation is an AggregateException, so it lands in the general catch
                        // below and polling continues.
                        await Task.Run(
                            () => pingPongHandler.HandleAsync(content)
                                .ContinueWith(x =>
                                {
                                    if (x.Exception != null)
                                    {
                                        _logger.LogError(x.Exception, "Device ping/pong has failed");
                                        throw x.Exception;
                                    }
                                }, cancellationTokenSource.Token),
                            cancellationTokenSource.Token);
                    }
                    else
                    {
                        // A null result raises DeviceSessionException below, which the general
                        // catch only logs, so one bad message does not end the session.
                        var message = _jsonSerializer.Deserialize<BaseDeviceMessage>(content);
                        if (message != null)
                        {
                            // A null handler means the type is unsupported; the message is logged
                            // and dropped.
                            var messageHandler = _messageHandlerFactory.Create(message.Type, webSocketSession);
                            if (messageHandler == null)
                            {
                                _logger.LogError($"Unable to handle message: {content}");
                            }
                            else
                                await messageHandler.HandleAsync(content);
                        }
                        else
                            throw new DeviceSessionException($"Invalid device message: {content}");
                    }
                }
                catch (TimeoutException)
                {
                    // Example with the 15 000 ms default: last ping at t = 0 s and a receive
                    // timing out at t = 20 s gives 15 s < 20 s, so the session is cancelled. At t
                    // = 10 s it is not, and the same receive is awaited again.
                    if (pingPongHandler.LastPingTime.AddMilliseconds(_pongTimeout) < DateTime.Now)
                    {
                        // no Pong received -> close device session
                        _logger.LogError($"Device ping/pong timed out. Last ping time: {pingPongHandler.LastPingTime}");
                        await CancelDeviceSessionAsync(deviceSession, cancellationTokenSource);
                    }
                }
                catch (WebSocketException ex)
                {
                    if (ex.WebSocketErrorCode == WebSocketError.ConnectionClosedPrematurely)
                    {
                        _logger.LogError(ex, $"WebSocket connection closed unexpectedly: {ex.Message}");
                    }
                    else
                    {
                        _logger.LogError(ex, ex.Message);
                    }
                    await CancelDeviceSessionAsync(deviceSession, cancellationTokenSource);
                }
                catch (Exception ex)
                {
                    // Other errors are logged only and the loop keeps polling with a new receive.
                    _logger.LogError(ex, $"Error occurred: {ex.Message}");
                    // Without this, a receive that faulted would be awaited again in the next
                    // iteration and rethrow the same error every time.
                    pendingReceive = null;
                }
            }, TimeSpan.FromMilliseconds(_pollInterval), cancellationTokenSource.Token);
        }

        /// <summary>
        /// The session is handed to the failure handler first. Only then is the shared token
        /// cancelled, the one that RecurrentTask.RunAsync and the pending receive were given.
        /// </summary>
        private async Task CancelDeviceSessionAsync(DeviceSession deviceSession, CancellationTokenSource cancellationTokenSource)
        {
            // close session
            await _deviceSessionFailureHandler.HandleAsync(deviceSession);
            // cancel web socket session handler
            _logger.LogDebug("Cancelling WebSocket session handler...");
            cancellationTokenSource.Cancel();
        }
    }
}
