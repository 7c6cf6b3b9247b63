/*
 * Maps the department section of the configuration: a name, a department Guid and an event tag
 * list. Each tag pairs a prompt with an answer, and an answer can hold a list of selectable items.
 * The nested classes carry the short XML names etl, eti, al, ai and cap.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class DepartmentInfo
{
    public string Name { get; set; }

    /// <summary>
    /// The DeptID text must parse as a Guid, or deserialization throws.
    /// </summary>
    [XmlElement("DeptID")]
    public Guid DepartmentId { get; set; }

    [XmlElement("etl")]
    public EventTagList EventTagsList { get; set; }

    public class EventTagList
    {
        [XmlAttribute("CriticalOverrideAllowed")]
        public bool CriticalOverrideAllowed { get; set; }

        [XmlAttribute("ShowServerRetention")]
        public bool ShowServerRetention { get; set; }

        /// <summary>
        /// XmlElement on an array places each eti directly under etl, with no wrapping element.
        /// </summary>
        [XmlElement("eti")]
        public EventTag[] EventTags { get; set; }
    }

    public class EventTag
    {
        [XmlAttribute("ord")]
        public int Order { get; set; }

        [XmlAttribute("req")]
        public bool Required { get; set; }

        [XmlAttribute("visible")]
        public bool Visible { get; set; }

        [XmlAttribute("fld")]
        public string Field { get; set; }

        [XmlElement("prompt")]
        public Prompt Prompt { get; set; }

        [XmlElement("answer")]
        public Answer Answer { get; set; }
    }

    public class Prompt
    {
        [XmlAttribute("timeout")]
        public int Timeout { get; set; }

        /// <summary>
        /// The prompt text is the element's content, and the timeout is an attribute on that
        /// element.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    public class Answer
    {
        [XmlAttribute("val")]
        public int Value { get; set; }

        [XmlAttribute("type")]
        public int Type { get; set; }

        [XmlAttribute("critical")]
        public bool Critical { get; set; }

        /// <summary>
        /// With XmlArrayItem, the items sit inside an al wrapper, one ai element per item.
        /// </summary>
        [XmlArray("al")]
        [XmlArrayItem("ai")]
        public AnswerItem[] AnswerItems { get; set; }
    }

    public class AnswerItem
    {
        [XmlAttribute("ord")]
        public int Order { get; set; }

        [XmlAttribute("critical")]
        public bool Critical { get; set; }

        [XmlAttribute("def")]
        public bool Default { get; set; }

        [XmlElement("cap")]
        public string Caption { get; set; }
    }
}
