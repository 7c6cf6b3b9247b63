/*
 * Runs one device's WebSocket session as two background loops joined by a concurrent queue and a
 * semaphore. The reader loop receives text frames, enqueues them and signals. The handler loop
 * waits for the signal, drains the queue, and sends each message either to the ping-pong handler
 * or to a handler picked by the message's Type. A ping-pong handler starts alongside, using a
 * keep-alive timeout chosen by device type. A socket failure or a faulted ping-pong task cancels
 * the controller-wide token source and passes the session to the failure handler, which ends both
 * loops. PollAsync finishes as soon as either loop ends.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Utils;
using Minotor.Boundary.WG.MessageHandlers;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Minotor.Boundary.WG
{
    public class MessagePollController : IMessagePollController
    {
        private readonly Configuration.Configuration _configuration;
        private readonly DeviceMessageHandlerFactory _messageHandlerFactory;
        private readonly IDeviceSessionFailureHandler _deviceSessionFailureHandler;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IDeviceLogger<MessagePollController> _logger;

        /// <summary>
        /// Cancelled by CancelDeviceSessionAsync and never recreated. Once it is cancelled, any
        /// later PollAsync on this controller gets an already-cancelled linked token.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly ConcurrentQueue<string> _messageQueue;
        /// <summary>
        /// Starts at zero so the handler loop waits until the reader has released it at least once.
        /// </summary>
        private readonly SemaphoreSlim _messageQueueEvent;

        public MessagePollController(
            Configuration.Configuration configuration,
            DeviceMessageHandlerFactory messageHandlerFactory,
            IDeviceSessionFailureHandler deviceSessionFailureHandler,
            IJsonSerializer jsonSerializer,
            IDeviceLogger<MessagePollController> logger
        )
        {
            _configuration = configuration;
            _messageHandlerFactory = messageHandlerFactory;
            _deviceSessionFailureHandler = deviceSessionFailureHandler;
            _jsonSerializer = jsonSerializer;
            _logger = logger;

            _cancellationTokenSource = new CancellationTokenSource();
            _messageQueue = new ConcurrentQueue<string>();
            _messageQueueEvent = new SemaphoreSlim(0);
        }

        /// <summary>
        /// Throws before starting anything when no WebSocket session is bound. WhenAny completes
        /// when the first loop finishes, faults or is cancelled, and does not rethrow that loop's
        /// exception.
        /// </summary>
        public Task PollAsync(DeviceSession deviceSession, CancellationToken cancellationToken)
        {
	        if (deviceSession.WebSocketSession == null)
		        throw new DeviceSessionException("Session of device with s/n '" + deviceSession.Device.SerialNumber + "' is not bound to WebSocket session");
            // Computed before either loop starts, so a failure here leaves no loop running.
            int keepAliveTimeout = GetKeepAliveTimeout(deviceSession);
            // Both loops and the ping-pong stop on the caller's token and on this controller's own.
            cancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _cancellationTokenSource.Token).Token;
            return Task.WhenAny(
                ReadMessageAsync(deviceSession, cancellationToken),
                HandleMessageAsync(deviceSession, keepAliveTimeout, cancellationToken)
            );
        }

        /// <summary>
        /// Task.Run with an already-cancelled token never starts the loop.
        /// </summary>
        private Task ReadMessageAsync(DeviceSession deviceSession, CancellationToken cancellationToken)
        {
            var session = deviceSession.WebSocketSession;

            return Task.Run(async () =>
            {
                while (!cancellationToken.IsCancellationRequested && !_cancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // Any exception other than WebSocketException, cancellation included, goes
                        // to the general catch below. If the socket is still open there, the loop
                        // condition then ends the loop.
                        var content = await session.ReceiveTextAsync(cancellationToken);
                        _messageQueue.Enqueue(content);
                        // The handler loop drains the whole queue on each wake, so a wake may find
                        // it empty.
                        _messageQueueEvent.Release();
                    }
                    catch (System.Net.WebSockets.WebSocketException ex)
                    {
                        if (ex.WebSocketErrorCode == System.Net.WebSockets.WebSocketError.ConnectionClosedPrematurely)
                            _logger.LogError("WebSocket connection closed unexpectedly: " + ex.Message);
                        else
                            _logger.LogError(ex.Message);

                        _logger.LogDebug(ex, null);

                        // Cancelling the shared source first also stops the handler loop and the
                        // ping-pong task, and only then is the failure handler told.
                        await CancelDeviceSessionAsync(deviceSession);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Other errors are logged and reading continues while the socket stays
                        // open, so one bad receive does not end the session.
                        _logger.LogError(ex, "Error occurred: " + ex.Message);

                        // A socket that is no longer open (e.g. disposed when the device registered
                        // again) cannot be read any more, so the session ends.
                        if (session.State != System.Net.WebSockets.WebSocketState.Open)
                        {
                            await CancelDeviceSessionAsync(deviceSession);
                            break;
                        }
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Ping-pong starts without being awaited, before the loop, so keep-alive runs even while
        /// no message arrives.
        /// </summary>
        private Task HandleMessageAsync(DeviceSession deviceSession, int keepAliveTimeout, CancellationToken cancellationToken)
        {
            var session = deviceSession.WebSocketSession;

            _logger.LogDebug($"Applied EMAPI KeepAlive timeout of {keepAliveTimeout} msec");

            var pingPongHandler = _messageHandlerFactory.CreatePingPongHandler(deviceSession, keepAliveTimeout);
            StartPingPong(pingPongHandler, deviceSession, cancellationToken);

            return Task.Run(async () =>
            {
                while (!cancellationToken.IsCancellationRequested && !_cancellationTokenSource.IsCancellationRequested)
                {
                    // Waits without holding a thread; ends on cancellation, else handles every queued message.
                    await _messageQueueEvent.WaitAsync(cancellationToken);
                    // Only the linked token is checked here, so on cancellation any messages still
                    // queued stay unhandled.
                    while (!cancellationToken.IsCancellationRequested && _messageQueue.TryDequeue(out string content))
                    {
                        try
                        {
                            // Ping-pong frames are recognised before JSON deserialisation, so they
                            // need not be valid device messages.
                            if (pingPongHandler.CanHandle(content))
                            {
                                // Not awaited, so the next queued message is handled straight
                                // away. A fault is caught by WithErrorHandler and ends the
                                // session.
                                HandlePingPong(pingPongHandler, deviceSession, content, cancellationToken);
                                continue;
                            }

                            // A deserialisation failure throws, and a null result is turned into
                            // an exception below. Both are logged by the catch, and the loop moves
                            // on.
                            var messageBase = _jsonSerializer.Deserialize<BaseDeviceMessage>(content);

                            if (messageBase != null)
                            {
                                // A type with no handler gives null, which is logged and skipped
                                // rather than treated as an error.
                                var messageHandler = _messageHandlerFactory.Create(messageBase.Type, session);
                                if (messageHandler == null)
                                {
                                    _logger.LogError("Unable to handle message: " + content);
                                    continue;
                                }

                                _logger.LogInformation($"Handling message of type {messageBase.Type}...");
                                // Awaited, so device messages are handled one at a time in arrival
                                // order.
                                await messageHandler.HandleAsync(content, deviceSession);
                            }
                            else
                            {
                                throw new DeviceSessionException("Invalid device message: " + content);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is logged per message and never ends the loop or the
                            // session.
                            _logger.LogError(ex, "Error occurred: " + ex.Message);
                        }
                    }
                }
            }, cancellationToken);
        }

        private void StartPingPong(IPingPongHandler handler, DeviceSession deviceSession, CancellationToken cancellationToken)
        {
            WithErrorHandler(
                handler.StartAsync(cancellationToken),
                deviceSession
            );
        }

        private void HandlePingPong(IPingPongHandler handler, DeviceSession deviceSession, string content, CancellationToken cancellationToken)
        {
            WithErrorHandler(
                handler.HandleAsync(content, cancellationToken),
                deviceSession
            );
        }

        /// <summary>
        /// OnlyOnFaulted means a task that succeeds or is cancelled triggers nothing. Only a fault
        /// logs and ends the session.
        /// </summary>
        private void WithErrorHandler(Task task, DeviceSession deviceSession)
        {
            task.ContinueWith(x =>
            {
                 _logger.LogError(x.Exception?.FlattenMessages() ?? "");
                 return CancelDeviceSessionAsync(deviceSession);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The failure handler is called on every call, even when the source is already cancelled.
        /// So a reader failure and a ping-pong failure can each reach it.
        /// </summary>
        private Task CancelDeviceSessionAsync(DeviceSession deviceSession)
        {
            _logger.LogDebug("Cancelling device WebSocket session handler...");

            if (!_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource.Cancel();

            return _deviceSessionFailureHandler.HandleAsync(deviceSession);
        }

        /// <summary>
        /// The configured timeouts are multiplied by 1000, so they are taken as seconds. A vehicle
        /// value of 30 gives 30000 ms. The v300, v700 and svx types use the checkout timeout only
        /// while the session is available for checkout. Every other type falls back to the default
        /// timeout.
        /// </summary>
        private int GetKeepAliveTimeout(DeviceSession deviceSession)
        {
	        switch (deviceSession.Device.DeviceType)
	        {
		        case DeviceType.m500:
		        case DeviceType.m500WP:
		        case DeviceType.m500e:
			        return _configuration.EMAPI.KeepAliveTimeoutVehicle * 1000;
		        case DeviceType.v300:
		        case DeviceType.v700:
		        case DeviceType.svx:
			        return deviceSession.AvailableForCheckout ? _configuration.EMAPI.KeepAliveTimeoutCheckout * 1000 : _configuration.EMAPI.KeepAliveTimeoutDefault * 1000;
		        default:
			        return _configuration.EMAPI.KeepAliveTimeoutDefault * 1000;
	        }
        }
    }
}
