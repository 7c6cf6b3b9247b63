/*
 * Holds a live-streaming command with its response callback, and is completed either by a WebRTC
 * reply or by error data.
 */
using System;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.WG
{
    public interface ILiveStreamingCommandController
    {
        void Cache(ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse);

        void Process(ExternalAgentWebRtcCommandResponseModel? webRtc = null);

        void Process(LiveStreamingErrorData data);
    }
}
