/*
 * Stop-streaming payload naming the camera, which is fixed at construction; the microphone list is
 * an empty array by default.
 */
using System;
using System.Collections.Generic;

namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingStopData : LiveStreamingCommandData
    {
        public LiveStreamingStopData(string camera) : base(DeviceCommandType.LiveStreamingStop)
        {
            Camera = camera;
        }

        public string Camera { get; }
        public IList<string> Mics { get; set; } = Array.Empty<string>();
    }
}
