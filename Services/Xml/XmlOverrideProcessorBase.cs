using System.Xml;

namespace Minotor.Boundary.Services.Xml;

/// <summary>
/// Parses a directive's XML and hands its root element, imported into the target's document, to
/// the processor.
/// </summary>
public abstract class XmlOverrideProcessorBase
{
    public void Process(XmlNodeList target, string xml)
    {
        var sourceDocument = new XmlDocument();
        sourceDocument.LoadXml(xml);

        var source = sourceDocument.DocumentElement;
        var ownerDocument = target.Count > 0 ? target[0]!.OwnerDocument : null;
        if (ownerDocument != null)
        {
            source = (XmlElement)ownerDocument.ImportNode(source!, true);
        }

        ProcessWithSource(target, source);
    }

    protected abstract void ProcessWithSource(XmlNodeList target, XmlElement source);
}
