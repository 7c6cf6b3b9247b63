using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Represents the Live Streaming settings
/// </summary>
public class LiveStreamConfiguration
{
    /// <summary>
    /// Gets/sets whether the device can stream video from a recording. If false, then the video
    /// will only be streamed from the normal preview. True by default. This is used to support backwards compat.
    /// sending a configuration to old firmware will cause a crash (out of bounds) if values is set false
    /// without this flag indicating it will never include this element in the config, so no crashing.
    /// </summary>
    [XmlElement] 
    public bool? StreamOutOfRecording { get; set; }
}
