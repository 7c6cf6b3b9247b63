namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// One entry of a profile's JSON overrides: the XML to apply at the XPath of the device XML.
    /// </summary>
    public class XmlOverrideDirective
    {
        public string XPath { get; set; }

        public XmlOverrideAction? Action { get; set; }

        public string Xml { get; set; }
    }
}
