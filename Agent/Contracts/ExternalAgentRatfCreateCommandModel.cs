/*
 * Holds a start and end time converted from Unix millisecond timestamps.
 */
namespace Minotor.Boundary.Agent.Contracts;

public class ExternalAgentRatfCreateCommandModel
{
    public ExternalAgentRatfCreateCommandModel(long start, long end)
    {
        // .DateTime drops the zero offset, leaving a UTC value of Kind Unspecified; 1000 becomes
        // one second past the epoch.
        Start = DateTimeOffset.FromUnixTimeMilliseconds(start).DateTime;
        End = DateTimeOffset.FromUnixTimeMilliseconds(end).DateTime;
    }

    public DateTime Start { get; }

    public DateTime End { get; }
}
