/*
 * Turns an accepted grid message into a GridAcceptedEvent. Accepted wraps the AcceptMessage in
 * GridAcceptEventArgs and raises the event with the manager as sender.
 */
using Minotor.Boundary.Clients.Messages;

namespace Minotor.Boundary.Agent.Events;

public interface IAgentGridEventsManager
{
    public delegate void GridAcceptEventHandler(object sender, GridAcceptEventArgs e);

    void Accepted(AcceptMessage message);
    event GridAcceptEventHandler GridAcceptedEvent;
}

public class AgentGridEventsManager : IAgentGridEventsManager
{
    public void Accepted(AcceptMessage message)
    {
        // With no subscribers the message is dropped. Otherwise every handler runs synchronously
        // inside Accepted, before it returns.
        GridAcceptedEvent?.Invoke(this, new GridAcceptEventArgs(message));
    }

    public event IAgentGridEventsManager.GridAcceptEventHandler GridAcceptedEvent;

}

public class GridAcceptEventArgs
{
    public GridAcceptEventArgs(AcceptMessage acceptMessage)
    {
        AcceptMessage = acceptMessage;
    }

    public AcceptMessage AcceptMessage { get; }
}
