/*
 * Holds a result as nested lists of longs (Intervals) plus a Reid string.
 */
namespace Minotor.Boundary.Agent.Contracts;

public record ExternalAgentRatfCommandResponseModel(
    IList<IList<long>> Intervals,
    string Reid
    );
