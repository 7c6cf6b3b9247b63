/*
 * Contract for sending command messages to a device addressed by a did string. The generic
 * overloads accept only DeviceCommandData or LiveStreamingCommandData payloads, and a separate
 * overload sends a live-streaming initiate command.
 */
using System.Threading.Tasks;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.Services.WG.Test
{
    public interface IDeviceCommandService
    {
        Task SendAsync<TData>(string did, DeviceCommandMessage<TData> message) where TData : DeviceCommandData;

        Task SendAsync<TData>(string did, LiveStreamingCommandMessage<TData> message) where TData : LiveStreamingCommandData;

        Task SendAsync(string did, LiveStreamingInitiateCommand message);
    }
}
