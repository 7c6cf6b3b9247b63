/*
 * V700 trigger element holding the GroupMemberStart and GroupMemberStop flags, both false unless
 * set.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

public class V700AutoStartStopTriggerSettings
{
    [XmlElement]
    public bool GroupMemberStart { get; set; }

    [XmlElement]
    public bool GroupMemberStop { get; set; }
}
