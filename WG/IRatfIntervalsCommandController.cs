using System;
using Minotor.Boundary.Agent.Contracts;

namespace Minotor.Boundary.WG
{
    public interface IRatfIntervalsCommandController
    {
        void Cache(ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse);

        /// <summary>
        /// The intervals handler always passes a model, even when the interval list is empty.
        /// </summary>
        void Process(ExternalAgentRatfCommandResponseModel? ratf = null);
    }
}
