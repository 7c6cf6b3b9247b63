/*
 * Grid session operations: connect and disconnect, register, look up and unregister devices, and
 * report errors of a given type with details. ConnectAsync's token is optional and may be null;
 * subscribers to GridSessionCloseEvent hear of the session closing.
 */
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services;

namespace Minotor.Boundary.Clients
{
    public interface IGridClient
    {
        public delegate void GridSessionEventHandler(object sender, GridSessionEventArgs e);

        event GridSessionEventHandler GridSessionCloseEvent;

        Task<GridConnectResult> ConnectAsync(CancellationToken? cancellationToken = null);

        Task DisconnectAsync();

        Task<DeviceRegistration> RegisterDeviceAsync(Device device);

        Task<DeviceAffinity> LookupDeviceAsync(DeviceRegistration deviceRegistration);

        Task UnregisterDeviceAsync(DeviceRegistration deviceRegistration);

        Task NotifyOfErrorAsync(ErrorType errorType, string errorDetails);
    }
}
