/*
 * XML-serializable AI settings: a master Enabled flag and two optional sections, which stay null
 * when their elements are absent.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class ArtificialIntelligence
{
    [XmlElement]
    public bool Enabled { get; set; }

    [XmlElement]
    public ALPR? ALPR { get; set; }

    [XmlElement]
    public BackseatOccupantDetection? BackseatOccupantDetection { get; set; }
}

public class ALPR
{
    [XmlElement]
    public bool Enabled { get; set; }

    /// <summary>
    /// A string rather than a bool, so the element text is kept exactly as read.
    /// </summary>
    [XmlElement]
    public string DisplayALPRBoundingBoxes { get; set; }
}

public class BackseatOccupantDetection
{
    [XmlElement]
    public string CabinCameraAutoOn { get; set; }
}
