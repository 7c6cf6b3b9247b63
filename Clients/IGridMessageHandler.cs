/*
 * Handles one incoming grid message, given as its body text.
 */
using System.Threading.Tasks;

namespace Minotor.Boundary.Clients
{
    public interface IGridMessageHandler
    {
        Task HandleAsync(string messageContent);
    }
}
