using System;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.Services;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Clients.Messages;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Minotor.Boundary.Serialization;
using System.Net.WebSockets;
using System.Text;
using Minotor.Boundary.Utils;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Runtime;

namespace Minotor.Boundary.Clients
{

    /// <summary>
    /// Error notifications (IErrorNotifier) go out as BOUNDARY_ERROR messages over the same socket
    /// as the device traffic.
    /// </summary>
    public class GridClient : IGridClient, IErrorNotifier
    {        
        private readonly IServiceInfoBuilder _serviceInfoBuilder;
        private readonly IMessageConverter _messageConverter;
        private readonly Configuration.Configuration _configuration;
        private readonly ClientWebSocketFactory _clientWebSocketFactory;
        private readonly GridMessageHandlerFactory _messageHandlerFactory;
        private readonly IDeviceIdProvider _deviceIdProvider;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IRetryProcessor _reconnector;
        private readonly ILogger<GridClient> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Milliseconds; it is both how long a device request waits for its reply and how often the
        /// queue listener re-checks its exit conditions. Defaults to 5000.
        /// </summary>
        private readonly int _messageResponseTimeout;
        /// <summary>
        /// Only BOUNDARY_DEVICE_STATUS has a queue. A message that has no factory handler and no
        /// queue here is logged and dropped.
        /// </summary>
        private readonly Dictionary<GridMessageType, MessageQueueWrapper> _messageQueues;
        /// <summary>
        /// Replaced on every connect so that keep-alive replies go to the socket that was just
        /// opened.
        /// </summary>
        private IGridMessageHandler _keepAliveMessageHandler;
        /// <summary>
        /// Per message type, the pending callbacks keyed by device serial number. There is at most
        /// one callback per serial, because a later registration replaces an earlier one.
        /// </summary>
        private readonly Dictionary<GridMessageType, ConcurrentDictionary<string, Action<DeviceSpecificMessageBase>>> _handlers;
        /// <summary>
        /// Built once, so the URI and the auth header are fixed at construction; both ConnectAsync
        /// and the reconnect path call this same delegate.
        /// </summary>
        private readonly Func<CancellationToken, Task<GridConnectResult>> _connectAsync;
        /// <summary>
        /// Swapped on each connect. Background loops keep the instance they were started with and
        /// compare it against this field.
        /// </summary>
        private IClientWebSocket _clientWebSocket;
        /// <summary>
        /// Set only after READY has been sent; CheckIfReady reads it.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// Set as soon as the socket connects, because SendMessageAsync needs it to send HELLO and
        /// READY during the handshake.
        /// </summary>
        private bool _connected;

        public event IGridClient.GridSessionEventHandler GridSessionCloseEvent;

        private const int DefaultMessageResponseTimeout = 5000;

        public GridClient(Configuration.Configuration configuration, ClientWebSocketFactory clientWebSocketFactory, 
            GridMessageHandlerFactory messageHandlerFactory, IDeviceIdProvider deviceIdProvider, 
            IServiceInfoBuilder serviceInfoBuilder, IMessageConverter messageConverter,  IJsonSerializer jsonSerializer, 
            IRetryProcessor reconnector, ILogger<GridClient> logger, IServiceScopeFactory serviceScopeFactory, int messageResponseTimeout = DefaultMessageResponseTimeout)
        {
            _configuration = configuration;
            _clientWebSocketFactory = clientWebSocketFactory;
            _messageHandlerFactory = messageHandlerFactory;
            _deviceIdProvider = deviceIdProvider;
            _serviceInfoBuilder = serviceInfoBuilder;
            _messageConverter = messageConverter;
            _jsonSerializer = jsonSerializer;
            _reconnector = reconnector;
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
            _messageResponseTimeout = messageResponseTimeout;
            // Must come after the field assignments, since BuildConnect reads _configuration at
            // once.
            _connectAsync = BuildConnect();

            // Neither dictionary gains or loses a message type after construction; only the inner
            // per-serial dictionaries change.
            _messageQueues = new Dictionary<GridMessageType, MessageQueueWrapper>
            {
                { GridMessageType.BOUNDARY_DEVICE_STATUS, new MessageQueueWrapper() }
            };

            _handlers = new Dictionary<GridMessageType, ConcurrentDictionary<string, Action<DeviceSpecificMessageBase>>>
            {
                { GridMessageType.BOUNDARY_DEVICE_STATUS, new ConcurrentDictionary<string, Action<DeviceSpecificMessageBase>>() }
            };
        }

        public Task<GridConnectResult> ConnectAsync(CancellationToken? cancellationToken = null)
        {
            // A null token becomes CancellationToken.None, so the background loops started by
            // connect can then only be stopped through the flags or a socket swap.
            return _connectAsync.Invoke(cancellationToken ?? CancellationToken.None);
        }

        public Task DisconnectAsync()
        {
            // A client that was never connected, or whose socket is no longer open, returns at
            // once and leaves the flags as they are.
            if (_clientWebSocket == null || _clientWebSocket.State != WebSocketState.Open)
            {
                return Task.CompletedTask;
            }

            // The flags are cleared before closing so that device requests are rejected and the
            // polling loop stops at its next check.
            _ready = false;
            _connected = false;
            return _clientWebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None)
                .ContinueWith(_ =>
                {
                    // ContinueWith without options runs whether the close succeeded or failed, so
                    // the socket is always disposed and the field cleared.
                    _clientWebSocket.Dispose();
                    _clientWebSocket = null;
                });
        }

        public async Task<DeviceRegistration> RegisterDeviceAsync(Device device)
        {
            CheckIfReady();
            IDeviceLogger deviceLogger = GetDeviceLogger();

            deviceLogger.LogInformation("Registering device in Grid...");

            ServiceInfo serviceInfo = _serviceInfoBuilder.Build();
            string serviceInstanceId = serviceInfo.InstanceId.ToString();

            // The callback is installed before the request is sent, so a reply that arrives
            // straight after the send is not lost.
            Task<DeviceStatusMessage> deviceStatusAwaiter = RegisterDeviceMessagesHandlerAsync<DeviceStatusMessage>(GridMessageType.BOUNDARY_DEVICE_STATUS, device.SerialNumber);
            await SendRegisterDeviceAsync(serviceInstanceId, device);

            // Throws TimeoutException if no status for this serial arrives within
            // _messageResponseTimeout.
            DeviceStatusMessage deviceStatusMessage = await ReceiveDeviceMessagesAsync(device.SerialNumber, deviceStatusAwaiter);

            if (deviceStatusMessage.Did == null)
            {
                deviceLogger.LogError($"Unable to register device s/n {device.SerialNumber} in Grid - no Did assigned");
                return null;
            }

            // No ServiceInstanceId means the device was newly registered. Our own id means this
            // service instance already owns it. Any other id means another Boundary Service
            // instance owns it. In every one of these cases a registration is returned.
            if (deviceStatusMessage.ServiceInstanceId == null)
            {
                deviceLogger.LogInformation($"Successfully registered device s/n {device.SerialNumber} in Grid with Did: {deviceStatusMessage.Did}");
            }
            else if (deviceStatusMessage.ServiceInstanceId == serviceInstanceId)
            {
                deviceLogger.LogWarning($"Device s/n {device.SerialNumber} is already registered in Grid");
            }
            else
            {
                deviceLogger.LogWarning($"Device s/n {device.SerialNumber} is already registered in Grid with another instance of Boundary Service ({deviceStatusMessage.ServiceInstanceId})");
            }

            // The device id comes from the id provider for this device, not from the Grid reply,
            // which supplies only the Did.
            return (deviceStatusMessage.Did != null) ? new DeviceRegistration(_deviceIdProvider.GetDeviceId(device), device, deviceStatusMessage.Did) : null;
        }

        public async Task<DeviceAffinity> LookupDeviceAsync(DeviceRegistration deviceRegistration)
        {
            CheckIfReady();
            GetDeviceLogger().LogInformation("Looking up for device in Grid...");

            string serialNumber = deviceRegistration.Device.SerialNumber;
            Task<DeviceStatusMessage> deviceStatusAwaiter = RegisterDeviceMessagesHandlerAsync<DeviceStatusMessage>(GridMessageType.BOUNDARY_DEVICE_STATUS, serialNumber);
            await SendLookupDeviceAsync(deviceRegistration);

            DeviceStatusMessage deviceStatusMessage = await ReceiveDeviceMessagesAsync(serialNumber, deviceStatusAwaiter);

            // A null instance id means no owner and gives null. A non-null value must be a GUID
            // string, or Guid.Parse throws FormatException.
            return (deviceStatusMessage.ServiceInstanceId != null) ? new DeviceAffinity(Guid.Parse(deviceStatusMessage.ServiceInstanceId), serialNumber) : null;
        }

        public async Task UnregisterDeviceAsync(DeviceRegistration deviceRegistration)
        {
            CheckIfReady();
            GetDeviceLogger().LogInformation("Unregistering device from Grid...");
            // Fire-and-send only: no reply is awaited and no callback is installed.
            await SendUnregisterDeviceAsync(deviceRegistration);
        }

        public Task NotifyOfErrorAsync(ErrorType errorType, string errorDetails)
        {
            _logger.LogInformation("Sending BOUNDARY_ERROR message...");
            var errorMessage = new ErrorMessage(errorType, errorDetails);
            return SendMessageAsync(errorMessage);
        }

        public Task NotifyAsync(ErrorType errorType, string errorDetails)
        {
            // Alias of NotifyOfErrorAsync; it fails with GridConnectionException when not
            // connected.
            return NotifyOfErrorAsync(errorType, errorDetails);
        }

        private Func<CancellationToken, Task<GridConnectResult>> BuildConnect()
        {
            UriBuilder uriBuilder = new UriBuilder
            {
                Scheme = "ws",
                Host = _configuration.Core.Host,
                Path = "/grid/comms",
                Port = _configuration.Core.Port
            };

            // Basic credentials of the form "grid:<password>", UTF-8 then Base64. The password is
            // read only here, so a later configuration change has no effect until a new client is
            // built.
            string auth = Convert.ToBase64String(Encoding.UTF8.GetBytes("grid:" + _configuration.Core.Password));

            Uri uri = uriBuilder.Uri;

            return async (CancellationToken token) =>
            {
                GridConnectResult result = null;

                // An open socket from an earlier session is closed with "Reconnecting"; a socket
                // in any other state is only disposed.
                if (null != _clientWebSocket && _clientWebSocket.State == WebSocketState.Open)
                {
                    await _clientWebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Reconnecting", token);
                }

                _clientWebSocket?.Dispose();

                // Both flags stay false until each step succeeds, so an exception during connect
                // leaves the client not ready.
                _connected = false;
                _ready = false;

                _clientWebSocket = _clientWebSocketFactory.Create();
                _clientWebSocket.SetRequestHeader("Authorization", "Basic " + auth);

                await _clientWebSocket.ConnectAsync(uri, token);
                _connected = true;

                // HELLO is sent while the first incoming message is read. The continuation copies
                // the ACCEPT result, and if the receive faults, reading t.Result throws and
                // WhenAll faults. The later steps run whatever message type arrived; the caller
                // sees the outcome only in the returned result.
                await Task.WhenAll(SendHelloAsync(uri, _configuration.Core.LocalToVideoManager),
                    ReceiveAcceptAsync(_clientWebSocket, token)
                        .ContinueWith(t => result = t.Result, token));

                await SendReadyAsync();
                _ready = true;

                // Background work starts only after _ready is true and is bound to this socket and
                // token.
                StartListeningDeviceMessages<DeviceStatusMessage>(GridMessageType.BOUNDARY_DEVICE_STATUS, token);
                StartGridPolling(_clientWebSocket, token);
                StartKeepAlive(_clientWebSocket);

                return result;
            };
        }

        private void CheckIfReady()
        {
            if (!_ready)
            {
                throw new GridSessionException("Grid session is not ready yet");
            }
        }

        private Task SendHelloAsync(Uri uri, bool localMode)
        {
            _logger.LogInformation("Sending BOUNDARY_HELLO message...");

            HelloMessage helloMessage = new HelloMessage
            {
                Version = "V15.2.dotnet_boundary",
                CoreCount = Environment.ProcessorCount,
                Hostname = InetUtils.GuessPublicHost(null),
                MasterWsAddress = $"{uri.Scheme}://{uri.Host}:{uri.Port}"
            };

            // LocalService is set only in local mode; otherwise it keeps its default value.
            if (localMode)
            {
                helloMessage.LocalService = true;
            }

            return SendMessageAsync(helloMessage);
        }

        private async Task<GridConnectResult> ReceiveAcceptAsync(IClientWebSocket clientWebSocket, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Listening for BOUNDARY_ACCEPT message...");
            // The first read fills at most 8192 bytes; ReceiveRestOfMessageAsync appends any
            // further fragments.
            byte[] buffer = new byte[8192];
            WebSocketReceiveResult receiveResult = await clientWebSocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
            buffer = await ReceiveRestOfMessageAsync(clientWebSocket, buffer, receiveResult, cancellationToken);

            (GridMessageType messageType, string messageContent) = _messageConverter.DecodeMessage(buffer);

            // Any other first message type gives an unsuccessful result, and that message is not
            // passed to any handler.
            if (GridMessageType.BOUNDARY_ACCEPT == messageType)
            {
                AcceptMessage message = _jsonSerializer.Deserialize<AcceptMessage>(messageContent);
                // The deserializer may return null, so Success is read null-safely while the
                // result still reports success.
                _logger.LogInformation("Grid websocket connected: success = {MessageSuccess}", message?.Success);
                return new GridConnectResult(true, message);
            }
            else
            {
                _logger.LogInformation("Received wrong message type: {MessageType}", messageType);
                return new GridConnectResult(false, null);
            }
        }

        private Task SendReadyAsync()
        {
            _logger.LogInformation("Sending BOUNDARY_READY message...");
            return SendMessageAsync(new ReadyMessage());
        }
        private void StartKeepAlive(IClientWebSocket clientWebSocket)
        {
            // The factory receives the socket, so replies from this handler go to the connection
            // that was just made.
            _keepAliveMessageHandler = _messageHandlerFactory.Create(GridMessageType.MKEEP_ALIVE, clientWebSocket);
        }

        private Task SendRegisterDeviceAsync(string serviceInstanceId, Device device)
        {
            GetDeviceLogger().LogInformation("Sending BOUNDARY_REGISTER_DEVICE message...");

            RegisterDeviceMessage message = new RegisterDeviceMessage
            {
                ServiceInstanceId = serviceInstanceId,
                SerialNumber = device.SerialNumber,
                DeviceName = device.FriendlyName,
                Type = GetRegistrationType(device.DeviceType)
            };

            return SendMessageAsync(message);
        }

        /// <summary>
        /// v700, svx and v300 map to BWC; m500, m500WP and m500e map to VEHICLE. Any other type
        /// sends a null Type.
        /// </summary>
        private static BoundaryRegisterDeviceType? GetRegistrationType(DeviceType wgDeviceType)
        {
            switch (wgDeviceType)
            {
                case DeviceType.v700:
                    return BoundaryRegisterDeviceType.BWC;
                case DeviceType.svx:
                    return BoundaryRegisterDeviceType.BWC;
                case DeviceType.m500:
                    return BoundaryRegisterDeviceType.VEHICLE;
                case DeviceType.m500WP:
                    return BoundaryRegisterDeviceType.VEHICLE;
                case DeviceType.m500e:
                    return BoundaryRegisterDeviceType.VEHICLE;
                case DeviceType.v300:
                    return BoundaryRegisterDeviceType.BWC;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The loop ends when the client disconnects, when a reconnect swaps in a new socket, or
        /// when the token is cancelled.
        /// </summary>
        private void StartListeningDeviceMessages<T>(GridMessageType messageType, CancellationToken cancellationToken)
            where T : DeviceSpecificMessageBase
        {
            MessageQueueWrapper messageQueue = _messageQueues[messageType];
            IClientWebSocket clientWebSocket = _clientWebSocket;
            Task.Run(() =>
            {
                while (_connected && clientWebSocket == _clientWebSocket && !cancellationToken.IsCancellationRequested)
                {
                    bool hasMessage;
                    // The queue is checked under its lock first, because the auto-reset event may
                    // already have been consumed while items are still waiting.
                    lock (messageQueue.Lock)
                    {
                        hasMessage = messageQueue.Queue.Count > 0;
                    }

                    // A timed-out wait on an empty queue just loops again, so the exit conditions
                    // are re-checked at least every timeout period, e.g. every 5000 ms.
                    if (hasMessage || messageQueue.WaitHandle.WaitOne(_messageResponseTimeout))
                    {
                        HandleDeviceMessage<T>(messageType);
                    }
                }
            }, cancellationToken);
        }

        private void HandleDeviceMessage<T>(GridMessageType messageType)
            where T : DeviceSpecificMessageBase
        {
            if (!_handlers.TryGetValue(messageType, out ConcurrentDictionary<string, Action<DeviceSpecificMessageBase>> handlers))
            {
                throw new GridSessionException($"No handlers exists for messages of type {messageType} - cannot process");
            }
            // Messages are dequeued and deserialized lazily as the loop enumerates them.
            IEnumerable<T> messages = DequeueMessages<T>(messageType);
            foreach (T message in messages)
            {
                // A message without a serial number cannot be matched to a waiter, so it is
                // skipped.
                if (message.SerialNumber == null)
                {
                    _logger.LogWarning("{MessageType} message has undefined serial number", messageType);
                    continue;
                }
                string serialNumber = message.SerialNumber;
                Action<T> messageHandlerAction = null;
                
                if (handlers.TryGetValue(serialNumber, out Action<DeviceSpecificMessageBase> deviceMessageHandlerAction))
                {
                    // Action<DeviceSpecificMessageBase> converts to Action<T> through delegate
                    // contravariance, since T derives from that base.
                    messageHandlerAction = deviceMessageHandlerAction;
                }
                else
                {
                    // With no waiter for this serial the message is dropped after logging, because
                    // the null action is not invoked.
                    _logger.LogError("Missing {MessageType} message handler for device {DeviceSerialNumber}", messageType, serialNumber);
                }

                try
                {
                    messageHandlerAction?.Invoke(message);
                }
                catch (Exception ex)
                {
                    // The full exception goes to debug and a one-line summary goes to error. One
                    // failing callback does not stop the others in the batch.
                    _logger.LogDebug(ex, null);
                    _logger.LogError("Failed to handle {MessageType} for device {DeviceSerialNumber}: {ExMessage}", messageType, serialNumber, ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns a task that yields the first message of type T delivered for this serial, or
        /// null if none arrives within _messageResponseTimeout.
        /// </summary>
        private Task<T> RegisterDeviceMessagesHandlerAsync<T>(GridMessageType gridMessageType, string serialNumber) where T : DeviceSpecificMessageBase
        {
            if (!_handlers.TryGetValue(gridMessageType, out ConcurrentDictionary<string, Action<DeviceSpecificMessageBase>> handlers))
            {
                throw new GridSessionException($"No handlers exists for messages of type {gridMessageType} - cannot process");
            }

            AutoResetEvent waitHandle = new AutoResetEvent(false);

            T message = null;
            // The callback stores the message cast to T (null for another type) and wakes the
            // waiting task. The update branch replaces any earlier callback for the same serial.
            handlers.AddOrUpdate(serialNumber, (x) =>
            {
                message = x as T;
                waitHandle.Set();
            }, (key, previousHandler) => x => {
                message = x as T;
                waitHandle.Set();
            });

            // Blocks a thread-pool thread for up to the timeout. Afterwards the serial's callback
            // is removed so later statuses are not routed to it. For example, a reply after 1.2 s
            // returns the message, while no reply within 5000 ms returns null.
            return Task.Run(() =>
            {
                waitHandle.WaitOne(_messageResponseTimeout);
                handlers.Remove(serialNumber, out var _);
                waitHandle.Dispose();
                return message;
            });
        }

        private static async Task<T> ReceiveDeviceMessagesAsync<T>(string serialNumber, Task<T> messageAwaiter)
        {
            T message = await messageAwaiter;

            if (message == null)
            {
                // This turns the null from a timed-out waiter into an exception that names the
                // message type and the serial.
                throw new TimeoutException("Timed out to receive " + typeof(T).Name + " for device s/n: " + serialNumber);
            }

            return message;
        }

        private Task SendUnregisterDeviceAsync(DeviceRegistration deviceRegistration)
        {
            GetDeviceLogger().LogInformation("Sending BOUNDARY_UNREGISTER_DEVICE message...");

            UnregisterDeviceMessage message = new UnregisterDeviceMessage
            {
                SerialNumber = deviceRegistration.Device.SerialNumber
            };

            return SendMessageAsync(message);
        }

        private Task SendLookupDeviceAsync(DeviceRegistration deviceRegistration)
        {
            GetDeviceLogger().LogInformation("Sending BOUNDARY_LOOKUP_DEVICE message...");

            LookupDeviceMessage message = new LookupDeviceMessage
            {
                SerialNumber = deviceRegistration.Device.SerialNumber
            };

            return SendMessageAsync(message);
        }

        private void StartGridPolling(IClientWebSocket clientWebSocket, CancellationToken cancellationToken)
        {
            // The continuation runs only if the polling task faults, and not at all if the token
            // is cancelled first.
            Task.Run(() => PollGridMessagesAsync(clientWebSocket, cancellationToken), cancellationToken)
                .ContinueWith(async _ =>
                {
                    try
                    {
                        // The predicate returns true for every exception, so how long retries go
                        // on is decided by the retry processor. A successful connect starts a
                        // fresh polling loop of its own.
                        await _reconnector.RetryAsync(() => _connectAsync(cancellationToken), ex =>
                        {
                            _logger.LogDebug(ex, "Failed to reconnect to Grid - retrying...");
                            return true;
                        });
                        return;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Unable to reconnect to Grid: {ExMessage} - terminating session...", ex.Message);
                    }

                    // Reached only when retrying throws. It ends the session without cancelling
                    // anything and raises the close event.
                    TerminateGridSession();
                }, cancellationToken, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Current);
        }

        private async Task PollGridMessagesAsync(IClientWebSocket clientWebSocket, CancellationToken cancellationToken)
        {
            // This local source cancels only the receive calls. It is triggered only on a settings
            // change, while the caller's token is checked between iterations.
            CancellationTokenSource cancellationSource = new CancellationTokenSource();
            // Used only to report how long ago a keep-alive was seen when the connection drops.
            DateTime? lastKeepAliveReceivedOn = null;

            while (_connected && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var buffer = new byte[8192];
                    _logger.LogDebug("Listening for Grid messages...");
                    WebSocketReceiveResult result = await clientWebSocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationSource.Token);
                    // A close frame becomes GridConnectionClosedByPeerException and reaches
                    // HandlePollingException through the general catch.
                    ThrowIfConnectionClosed(result);
                    buffer = await ReceiveRestOfMessageAsync(clientWebSocket, buffer, result, cancellationSource.Token);

                    // A GridSessionException while processing, e.g. from a missing queue, is
                    // logged and the loop keeps reading.
                    try
                    {
                        lastKeepAliveReceivedOn = await ProcessMessageAsync(clientWebSocket, buffer, lastKeepAliveReceivedOn);
                    }
                    catch (GridSessionException ex)
                    {
                        _logger.LogError(ex, "Error in grid communication: {ExMessage}", ex.Message);
                    }
                }
                catch (GridSettingsChangedException ex)
                {
                    // A settings change ends the session and leaves the loop without faulting, so
                    // no reconnect is attempted.
                    _logger.LogInformation(ex, "{ExMessage}", ex.Message);
                    TerminateGridSession(cancellationSource);
                    break;
                }
                catch (Exception ex)
                {
                    // Once disconnected, errors are swallowed and the loop exits at its next
                    // condition check.
                    if (_connected)
                    {
                        HandlePollingException(clientWebSocket, ex, lastKeepAliveReceivedOn);
                    }
                }
            }
        }

        private static void ThrowIfConnectionClosed(WebSocketReceiveResult result)
        {
            // A null result is not treated as closed. Either a Close message type or any close
            // status counts as closed.
            bool cantProcess = result != null && (result.MessageType == WebSocketMessageType.Close || result.CloseStatus != null);

            if (cantProcess)
            {
                throw new GridConnectionClosedByPeerException($"Grid session closed with status: {result.CloseStatus} ({result.CloseStatusDescription})");
            }
        }

        /// <summary>
        /// Reads the further fragments of a message until EndOfMessage and returns only the
        /// received bytes.
        /// </summary>
        private static async Task<byte[]> ReceiveRestOfMessageAsync(IClientWebSocket clientWebSocket, byte[] buffer,
            WebSocketReceiveResult result, CancellationToken cancellationToken)
        {
            // The same buffer is reused for every fragment because each chunk is copied out first.
            // For example, a 20000-byte message read with an 8192-byte buffer arrives as 8192 +
            // 8192 + 3616 bytes.
            using var message = new System.IO.MemoryStream();
            message.Write(buffer, 0, result.Count);

            while (!result.EndOfMessage)
            {
                result = await clientWebSocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
                ThrowIfConnectionClosed(result);
                message.Write(buffer, 0, result.Count);
            }

            return message.ToArray();
        }

        private async Task<DateTime?> ProcessMessageAsync(IClientWebSocket clientWebSocket, byte[] buffer, DateTime? lastKeepAliveReceivedOn)
        {
            (GridMessageType messageType, string messageContent) = _messageConverter.DecodeMessage(buffer);

            if (messageType == GridMessageType.MKEEP_ALIVE)
            {
                _logger.LogDebug("Received Grid keep alive");
                // The keep-alive reply is not awaited, so polling goes on while it is being sent.
                lastKeepAliveReceivedOn = DateTime.Now;
                _keepAliveMessageHandler?.HandleAsync(messageContent);
            }
            else
            {
                _logger.LogDebug("Received Grid message of type: {MessageType}", messageType);
                // A new handler is asked for per message. A factory handler takes precedence over
                // queuing.
                IGridMessageHandler messageHandler = _messageHandlerFactory.Create(messageType, clientWebSocket);

                if (messageHandler != null)
                {
                    await messageHandler.HandleAsync(messageContent);
                }
                else if (_messageQueues.ContainsKey(messageType))
                {
                    _logger.LogDebug("No handler registered for message of type {MessageType} and queue exists -> queueing it...", messageType);
                    EnqueueMessage(messageType, messageContent);
                }
                else
                {
                    _logger.LogInformation("No handler and queue registered for message of type {MessageType} -> ignoring it...", messageType);
                }
            }

            return lastKeepAliveReceivedOn;
        }

        private void HandlePollingException(IClientWebSocket clientWebSocket, Exception ex, DateTime? lastKeepAliveReceivedOn)
        {
            // While the socket is still open and the error is not a connection reset, the error is
            // only logged and polling continues.
            if (IsWebSocketOpen(clientWebSocket, ex))
            {
                _logger.LogError(ex, "WebSocket error occurred: {ExMessage}", ex.Message);
            }
            else
            {
                string keepAliveDetails = lastKeepAliveReceivedOn == null ? "KEEP_ALIVE never received"
                    : $"last KEEP_ALIVE received {(DateTime.Now - lastKeepAliveReceivedOn.Value).TotalSeconds} seconds ago";

                _logger.LogError(ex, "Grid connection closed with state: {ClientWebSocketState} ({KeepAliveDetails}) - will try to reconnect", 
                    clientWebSocket.State, keepAliveDetails);
                // Rethrowing keeps the original stack and faults the polling task, which starts
                // the reconnect path in StartGridPolling.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        private static bool IsWebSocketOpen(IClientWebSocket clientWebSocket, Exception exception)
        {
            // A ConnectionReset inner SocketException counts as closed even while the state still
            // reads Open.
            return clientWebSocket.State == WebSocketState.Open
                   && (!(exception.InnerException is SocketException socketException)
                       || socketException.SocketErrorCode != SocketError.ConnectionReset);
        }

        private void TerminateGridSession(CancellationTokenSource cancellationSource = null)
        {
            // _ready is cleared before the close event is raised so that handlers of the event see
            // the session as not ready. _connected is cleared last, after the receive has been
            // cancelled.
            _ready = false;
            GridSessionCloseEvent?.Invoke(this, new GridSessionEventArgs());
            cancellationSource?.Cancel();
            _connected = false;
        }

        private void EnqueueMessage(GridMessageType messageType, string messageContent)
        {
            if (!_messageQueues.TryGetValue(messageType, out MessageQueueWrapper messageQueueWrapper))
            {
                _logger.LogError("Received unsupported message type from Grid: {MessageType}", messageType);
                throw new GridSessionException($"No queue exists for messages of type {messageType} - cannot process");
            }

            // Enqueuing and signalling happen under the same lock the listener uses, so a listener
            // that sees an empty queue has not yet been signalled for the item.
            lock (messageQueueWrapper.Lock)
            {
                messageQueueWrapper.Queue.Enqueue(messageContent);
                messageQueueWrapper.WaitHandle.Set();
            }
        }

        /// <summary>
        /// An iterator: nothing is dequeued until enumeration starts. Items are taken out under the
        /// lock and parsed outside it, so incoming messages are not held up by deserialization.
        /// </summary>
        private IEnumerable<T> DequeueMessages<T>(GridMessageType messageType)
            where T : GridMessageBase
        {
            if (!_messageQueues.TryGetValue(messageType, out MessageQueueWrapper messageQueueWrapper))
            {
                throw new GridSessionException($"No queue exists for messages of type {messageType} - cannot process");
            }

            var jsons = new List<string>();

            lock (messageQueueWrapper.Lock)
            {
                while (messageQueueWrapper.Queue.Count > 0)
                {
                    jsons.Add(messageQueueWrapper.Queue.Dequeue());
                }
            }

            foreach (string json in jsons)
            {
                T deserializedMessage = default;
                try
                {
                    deserializedMessage = _jsonSerializer.Deserialize<T>(json);

                    // Null results and parse failures are logged and skipped; the rest of the
                    // batch is still returned.
                    if (deserializedMessage == null)
                    {
                        _logger.LogError("Unable to deserialize message of type {MessageType}", messageType);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Unable to deserialize message of type {MessageType}: {ExMessage}", messageType, ex.Message);
                    continue;
                }

                yield return deserializedMessage;
            }
        }

        private async Task SendMessageAsync<T>(T message) where T : GridMessageBase
        {
            // Checks the current socket, so a message is sent over whichever connection is active
            // at the time of the call.
            if (_clientWebSocket == null || !_connected)
            {
                throw new GridConnectionException("Grid is not connected");
            }

            byte[] bytes = _messageConverter.EncodeMessage(message.GetMessageType(), message);
            // Each message goes out as one complete binary frame, without cancellation.
            await _clientWebSocket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true,
                CancellationToken.None);
        }

        private IDeviceLogger GetDeviceLogger()
        {
            // Each call resolves the device logger from a new service scope.
            using (IServiceScope serviceScope = _serviceScopeFactory.CreateScope())
            {
                return serviceScope.ServiceProvider.GetRequiredService<IDeviceLogger<GridClient>>();
            }
        }

        /// <summary>
        /// The Queue is accessed only under Lock. The auto-reset WaitHandle wakes the one listener
        /// loop for that queue.
        /// </summary>
        private sealed class MessageQueueWrapper
        {
            public Queue<string> Queue { get; } = new Queue<string>();
            public EventWaitHandle WaitHandle { get; } = new AutoResetEvent(false);
            public object Lock { get; } = new object();
        }
    }
}
