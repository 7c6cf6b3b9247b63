/*
 * Mutable record describing one external agent file: its paths, timing, recording identity,
 * operator and optional sub-elements.
 */
using System;
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentFileModel
    {
        public string DeviceFile;
        public string ImportFile;
        public DateTime? StartTimestamp;
        public long? Size;
        public int Flags;
        public string RecordingUuid;
        public int? FileIndex;
        public DeviceOperatorMetadata Operator;
        public bool? PreRecording;
        public int? CfgPreRecordSecs;
        public long? DurationInTicks;
        public bool? ContainsBookmarks;
        /// <summary>
        /// Record equality compares this list by reference, not by its items.
        /// </summary>
        public IList<ExternalAgentFileElementModel> Elements;
    }
}
