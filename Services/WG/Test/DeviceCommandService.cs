/*
 * Sends commands to a connected device over its WebSocket session, found in a session registry by
 * the device's Did. Plain device commands are sent as they are. Live-streaming commands first have
 * their type mapped to a contracts CommandType, then are cached in the session's live-streaming
 * command controller with a callback that only writes a debug log, and only then are sent. Any
 * lookup or mapping failure throws before anything is cached or sent.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.WG.Test;

/// <summary>
/// Service for sending commands to devices.
/// This is for test/debug use only.
/// </summary>
public class DeviceCommandService : IDeviceCommandService
{
    private readonly IDeviceSessionRegistry _deviceSessionRegistry;
    private readonly ILogger<DeviceCommandService> _logger;

    public DeviceCommandService(IDeviceSessionRegistry deviceSessionRegistry, ILogger<DeviceCommandService> logger)
    {
        _deviceSessionRegistry = deviceSessionRegistry;
        _logger = logger;
    }

    /// <summary>
    /// Plain device commands go straight to the socket with nothing cached, so no response callback
    /// is registered for them.
    /// </summary>
    public Task SendAsync<TData>(string did, DeviceCommandMessage<TData> message) where TData : DeviceCommandData
    {
        var session = GetDeviceSession(did);
        return session.WebSocketSession.SendMessageAsync<TData>(message);
    }

    public Task SendAsync<TData>(string did, LiveStreamingCommandMessage<TData> message)
        where TData : LiveStreamingCommandData
    {
        var session = GetDeviceSession(did);
        // Only LiveStreamingInitiate, LiveStreamingSdpAnswer and LiveStreamingStop map to a
        // command type; any other value throws ArgumentOutOfRangeException here, before caching or
        // sending.
        var type = ToCommandType(message.Data.Type);
        // Every cached entry uses Id 0, and its callback ignores its argument and only writes a
        // debug log naming the mapped type.
        session.LiveStreamingCommandController.Cache(new ExternalAgentCommandModel
        {
                Id = 0,
                Did = did,
                Type = type,
        }, _ =>
        {
            _logger.LogDebug(
                $"{nameof(DeviceCommandService)} received callback on response to live streaming command: {type}");
        });

        // The send comes after caching, so the entry is already held by the controller when the
        // message goes out.
        return session.WebSocketSession.SendMessageAsync<TData>(message);
    }

    public Task SendAsync(string did, LiveStreamingInitiateCommand message)
    {
        var session = GetDeviceSession(did);
        // The type comes from the data's Protocol, not from a command type field: for example,
        // Webrtc caches WEB_RTC_INITIATE, while Tcp, VMEX or a missing protocol cache
        // WS_STREAM_CONNECT.
        var type = ToCommandType(message.Data);
        session.LiveStreamingCommandController.Cache(new ExternalAgentCommandModel
        {
                Id = 0,
                Did = did,
                Type = type,
        }, _ =>
        {
            _logger.LogDebug(
                "DeviceCommandService received callback on response to live streaming initiate command: ");
        });

        return session.WebSocketSession.SendMessageAsync<LiveStreamingInitiateData>(message);
    }

    /// <summary>
    /// All three SendAsync overloads use this lookup, so each fails the same way when the device
    /// has no usable connection.
    /// </summary>
    private DeviceSession GetDeviceSession(string did)
    {
        var session = _deviceSessionRegistry.GetDeviceSessionByDid(did);
        // A null session from the registry and a session without a WebSocket are both treated as
        // no open session, since neither leaves anything to send through.
        if (session?.WebSocketSession is null)
        {
            throw new DeviceSessionException($"No open session exists for device Did '{did}'");
        }

        return session;
    }

    /// <summary>
    /// Map enum from WG namespace to Agent.Contracts namespace.
    /// </summary>
    private static CommandType ToCommandType(DeviceCommandType source) =>
            source switch
            {
                    DeviceCommandType.LiveStreamingInitiate => CommandType.WEB_RTC_INITIATE,
                    DeviceCommandType.LiveStreamingSdpAnswer => CommandType.WEB_RTC_SDP_ANSWER,
                    DeviceCommandType.LiveStreamingStop => CommandType.WEB_RTC_STOP,
                    _ => throw new ArgumentOutOfRangeException($"Invalid {nameof(DeviceCommandType)}: {source}")
            };

    /// <summary>
    /// A null Protocol maps to the same command type as Tcp and VMEX, so a message without a protocol is
    /// tracked as a WebSocket stream command; an undefined protocol value throws before
    /// anything is cached or sent.
    /// </summary>
    private static CommandType ToCommandType(LiveStreamingInitiateData data) =>
            data.Protocol switch
            {
                    LiveStreamingProtocol.Tcp or LiveStreamingProtocol.VMEX or null => CommandType.WS_STREAM_CONNECT,
                    LiveStreamingProtocol.Webrtc => CommandType.WEB_RTC_INITIATE,
                    _ => throw new ArgumentOutOfRangeException(
                            $"Invalid live streaming protocol: {data.Protocol}")
            };
}
