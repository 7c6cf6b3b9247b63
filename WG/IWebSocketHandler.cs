using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Handles an accepted device WebSocket for the whole life of the connection
    /// </summary>
    public interface IWebSocketHandler
    {
        Task HandleAsync(WebSocket webSocket);
    }
}
