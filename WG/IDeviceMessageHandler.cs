using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Handles one device message received on the session WebSocket
    /// </summary>
    public interface IDeviceMessageHandler
    {
        Task HandleAsync(string content, DeviceSession deviceSession);
    }
}
