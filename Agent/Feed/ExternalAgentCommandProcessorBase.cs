/*
 * Adapts the generic interface method to a typed abstract method by casting the command to T.
 */
using Minotor.Boundary.Agent.Contracts;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public abstract class ExternalAgentCommandProcessorBase<T> : IExternalAgentCommandProcessor
{
    public Task ProcessAsync<TCommand>(TCommand command,
        Action<ExternalAgentCommandResponseModel> onResponse) where TCommand : ExternalAgentCommandModel
    {
        // Casting through object compiles for any T, but it throws InvalidCastException at run
        // time when the command is not a T.
        return ProcessAsync((T) (object) command, onResponse);
    }

    protected abstract Task ProcessAsync(T command,
        Action<ExternalAgentCommandResponseModel> onResponse);
}
}
