using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents information regarding a department.
    /// </summary>
    [XmlInclude(typeof(Bodyworn.SVX.SvxDepartmentInfo))]
    public class DepartmentInfo
    {
        /// <summary>
        /// Has no attribute but is still serialized as a Name element; the XmlInclude on the class
        /// lets SvxDepartmentInfo instances be written with an xsi:type.
        /// </summary>
        public string Name { get; set; } = null!;

        /// <summary>
        /// The Guid is written in its standard hyphenated text form.
        /// </summary>
        [XmlElement("DeptID")]
        public Guid DepartmentId { get; set; }

        [XmlElement("etl")]
        public EventTagList EventTagsList { get; set; } = null!;

        [XmlElement]
        public string? AssignmentInfo { get; set; }

        public class EventTagList
        {
            /// <summary>
            /// These short names are the device-facing format: renaming a property is fine, but
            /// changing a name string is not.
            /// </summary>
            [XmlAttribute("CriticalOverrideAllowed")]
            public bool CriticalOverrideAllowed { get; set; }
            [XmlAttribute("ShowServerRetention")]
            public bool ShowServerRetention { get; set; }

            /// <summary>
            /// No wrapper element: each tag is written as a repeated eti element directly inside
            /// etl.
            /// </summary>
            [XmlElement("eti")]
            public EventTag[] EventTags { get; set; } = null!;
        }

        public class EventTag
        {
            /// <summary>
            /// Order is carried as the ord attribute; nothing here sorts by it.
            /// </summary>
            [XmlAttribute("ord")]
            public int Order { get; set; }

            [XmlAttribute("req")]
            public bool Required { get; set; }

            [XmlAttribute("visible")]
            public bool Visible { get; set; }

            [XmlAttribute("fld")]
            public string Field { get; set; } = null!;

            [XmlElement("prompt")]
            public Prompt Prompt { get; set; } = null!;

            [XmlElement("answer")]
            public Answer Answer { get; set; } = null!;
        }

        /// <summary>
        /// Represents a prompt displayed to the officer
        /// </summary>
        public class Prompt
        {
            /// <summary>
            /// The timeout is an attribute, and Value becomes the element's text content.
            /// </summary>
            [XmlAttribute("timeout")]
            public int Timeout { get; set; }

            [XmlText]
            public string Value { get; set; } = null!;
        }

        /// <summary>
        /// Represents an answer displayed to the officer
        /// </summary>
        public class Answer
        {
            /// <summary>
            /// This is a generic field that can be set by the client for any purpose
            /// </summary>
            [XmlAttribute("val")]
            public int Value { get; set; }

            /// <summary>
            /// This is validation type 0-6.  0 is no format validation, 1 is numeric validation,
            /// </summary>
            [XmlAttribute("type")]
            public int Type { get; set; }

            [XmlAttribute("critical")]
            public bool Critical { get; set; }

            /// <summary>
            /// Gets or sets the list of responses this answer has
            /// </summary>
            [XmlArray("al")]
            [XmlArrayItem("ai")]
            public AnswerItem[] AnswerItems { get; set; } = null!;
        }

        /// <summary>
        /// Written as an ai element inside the al wrapper, unlike event tags, which have no
        /// wrapper.
        /// </summary>
        public class AnswerItem
        {
            [XmlAttribute("ord")]
            public int Order { get; set; }

            [XmlAttribute("critical")]
            public bool Critical { get; set; }

            /// <summary>
            /// Marks the default answer; nothing here limits how many items set it.
            /// </summary>
            [XmlAttribute("def")]
            public bool Default { get; set; }

            [XmlElement("cap")]
            public string Caption { get; set; } = null!;
        }
    }
}
