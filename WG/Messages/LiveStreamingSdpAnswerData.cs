/*
 * SDP answer payload; the camera and the answer text are set once, at construction.
 */
using System;
using System.Collections.Generic;

namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingSdpAnswerData : LiveStreamingCommandData
    {
        public LiveStreamingSdpAnswerData(string camera, string sdpAnswer) : base(DeviceCommandType.LiveStreamingSdpAnswer)
        {
            Camera = camera;
            SdpAnswer = sdpAnswer;
        }

        public string Camera { get; }
        public string SdpAnswer { get; }
        /// <summary>
        /// Starts as an empty array, so assign a new list instead of adding to it.
        /// </summary>
        public IList<string> Mics { get; set; } = Array.Empty<string>();
    }
}
