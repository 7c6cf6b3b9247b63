/*
 * Contract for processing a raw feed string asynchronously into an integer result.
 */
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed;

public interface IAgentFeedProcessor
{
    Task<int> ProcessAsync(string rawFeed);
}
