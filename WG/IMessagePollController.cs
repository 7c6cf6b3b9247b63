using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Polls the WebSocket of a checked-in device session for device messages
    /// </summary>
    public interface IMessagePollController
    {
        Task PollAsync(DeviceSession deviceSession, CancellationToken cancellationToken);
    }
}
