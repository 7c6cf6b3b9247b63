/*
 * XML-serializable model of AI settings: a top-level enable flag with nested ALPR and
 * BackseatOccupantDetection sections, each written as a child element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public class ArtificialIntelligence
    {
        [XmlElement]
        public bool Enabled { get; set; }

        [XmlElement]
        public ALPR ALPR { get; set; } = null!;

        [XmlElement]
        public BackseatOccupantDetection BackseatOccupantDetection { get; set; } = null!;
    }

    public class ALPR
    {
        [XmlElement]
        public bool Enabled { get; set; }

        /// <summary>
        /// This is a string, not a bool, so this class puts no limit on its values.
        /// </summary>
        [XmlElement]
        public string DisplayALPRBoundingBoxes { get; set; } = null!;
    }

    public class BackseatOccupantDetection
    {
        [XmlElement]
        public string CabinCameraAutoOn { get; set; } = null!;

        /// <summary>
        /// Nullable, so an absent value stays distinct from false.
        /// </summary>
        [XmlElement]
        public bool? AllowUserOverride { get; set; }
    }
}
