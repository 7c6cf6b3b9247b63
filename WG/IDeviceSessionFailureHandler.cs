using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Closes the WebSocket of a failed device session and unregisters the session
    /// </summary>
    public interface IDeviceSessionFailureHandler
    {
        Task HandleAsync(DeviceSession deviceSession);
    }
}
