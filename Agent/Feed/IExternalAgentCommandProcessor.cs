/*
 * Contract for processing an external agent command. The returned task carries no value, so the
 * result is delivered only through the onResponse callback.
 */
using Minotor.Boundary.Agent.Contracts;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed;

public interface IExternalAgentCommandProcessor
{
    Task ProcessAsync<T>(T command, Action<ExternalAgentCommandResponseModel> onResponse) where T: ExternalAgentCommandModel;
}
