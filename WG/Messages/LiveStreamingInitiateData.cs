/*
 * Payload of a start-streaming command; Camera is fixed at construction, and the other fields can
 * be set later.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingInitiateData : LiveStreamingCommandData
    {
        public LiveStreamingInitiateData(string camera) : base(DeviceCommandType.LiveStreamingInitiate)
        {
            Camera = camera;
        }
        
        public LiveStreamingProtocol? Protocol { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes this property under the name URL.
        /// </summary>
        [JsonProperty(@"URL")]
        public string? Url { get; set; }
        public string Camera { get; }
        /// <summary>
        /// Defaults to an empty array, and calling Add on that default throws
        /// NotSupportedException.
        /// </summary>
        public IList<string> Mics { get; set; } = Array.Empty<string>();
    }
}
