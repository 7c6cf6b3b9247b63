/*
 * Two per-officer network switches, each always written as true or false.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class OfficerNetwork
{
    [XmlElement]
    public bool SmartControlEnabled { get; set; }

    [XmlElement]
    public bool RadioCollaboration { get; set; }
}
