using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Keep-alive of a device WebSocket session
    /// </summary>
    public interface IPingPongHandler
    {
        bool CanHandle(string content);

        Task StartAsync(CancellationToken cancellationToken);

        Task HandleAsync(string content, CancellationToken cancellationToken);
    }
}
