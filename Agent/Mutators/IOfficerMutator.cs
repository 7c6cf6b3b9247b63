/*
 * Converts a user or group record into an Officer model.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.Agent.Mutators
{
    public interface IOfficerMutator
    {
        Officer Convert(UserOrGroupRecord source);
    }
}
