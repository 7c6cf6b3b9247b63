/*
 * Shared officer fields: the guid and CurrentOfficer flag become attributes on the officer
 * element, while name, badge, password, email and preferences are child elements. Being abstract,
 * lists hold a derived type such as Officer.
 */
using System;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public abstract class OfficerBase
    {
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }

        [XmlAttribute("CurrentOfficer")]
        public bool CurrentOfficer { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string BadgeId { get; set; }

        [XmlElement]
        public string Password { get; set; }

        [XmlElement]
        public string EmailAddress { get; set; }

        [XmlElement]
        public OfficerPrefsBwcConfig Preferences { get; set; }
    }
}
