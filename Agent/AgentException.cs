namespace Minotor.Boundary.Agent;

/// <summary>
/// An agent or file push failure.
/// </summary>
public class AgentException : ApplicationException
{
    public AgentException(string message) : base(message)
    {
    }
}
