/*
 * Turns a domain recording event into an agent file model.
 */
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Agent.Mutators
{
    public interface IEventMutator
    {
        ExternalAgentFileModel Convert(RecordingEvent source);
    }
}
