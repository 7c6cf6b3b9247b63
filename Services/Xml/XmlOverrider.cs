/*
 * Applies override directives to one parsed XML document, in the order of the calls. Each
 * ApplyToXPath call picks the processor for the action, selects the target nodes by XPath and
 * hands them, with the directive's XML, to that processor. WriteTo then emits the result.
 */
using System;
using System.IO;
using System.Xml;

namespace Minotor.Boundary.Services.Xml;

/// <summary>
/// One parsed document to which directives are applied in turn.
/// </summary>
public class XmlOverrider
{
    private readonly XmlDocument _document;
    private readonly XmlNamespaceManager _namespaceManager;
    private readonly XmlAddAttributesProcessor _addAttributesProcessor;
    private readonly XmlAppendNodeProcessor _appendNodeProcessor;

    public XmlOverrider(XmlDocument document, XmlNamespaceManager namespaceManager,
        XmlAddAttributesProcessor addAttributesProcessor, XmlAppendNodeProcessor appendNodeProcessor)
    {
        _document = document;
        _namespaceManager = namespaceManager;
        _addAttributesProcessor = addAttributesProcessor;
        _appendNodeProcessor = appendNodeProcessor;
    }

    public void ApplyToXPath(string xpath, XmlOverrideActionType action, string xml)
    {
        // An unknown action throws here, before the document is queried.
        XmlOverrideProcessorBase processor = action switch
        {
            XmlOverrideActionType.AddAttributes => _addAttributesProcessor,
            XmlOverrideActionType.AppendNode => _appendNodeProcessor,
            _ => throw new ArgumentOutOfRangeException(nameof(action), action, "Unknown XML override action")
        };

        // Prefixes in the XPath resolve through the namespace manager, such as "ns" when the
        // factory was given a namespace. An XPath that matches nothing still reaches the
        // processor, as an empty list, and the directive XML is then parsed but not imported.
        var target = _document.SelectNodes(xpath, _namespaceManager);
        processor.Process(target, xml);
    }

    /// <summary>
    /// Writes the document as it stands, its XML declaration unchanged.
    /// </summary>
    public void WriteTo(TextWriter writer)
    {
        writer.Write(_document.OuterXml);
    }
}
