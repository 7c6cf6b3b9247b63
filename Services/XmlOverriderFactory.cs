using System.Xml;
using Minotor.Boundary.Services.Xml;

namespace Minotor.Boundary.Services;

public class XmlOverriderFactory
{
    /// <summary>
    /// Prefix under which a default namespace is reachable from directive XPaths.
    /// </summary>
    public const string DefaultNamespacePrefix = "ns";

    private readonly XmlAddAttributesProcessor _addAttributesProcessor;
    private readonly XmlAppendNodeProcessor _appendNodeProcessor;

    public XmlOverriderFactory(XmlAddAttributesProcessor addAttributesProcessor, XmlAppendNodeProcessor appendNodeProcessor)
    {
        _addAttributesProcessor = addAttributesProcessor;
        _appendNodeProcessor = appendNodeProcessor;
    }

    /// <summary>
    /// Parses the source keeping its whitespace, so only the directives change the text.
    /// </summary>
    public virtual XmlOverrider Create(string source, string @namespace)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.LoadXml(source);

        var namespaceManager = new XmlNamespaceManager(document.NameTable);
        if (!string.IsNullOrEmpty(@namespace))
        {
            namespaceManager.AddNamespace(DefaultNamespacePrefix, @namespace);
        }

        return new XmlOverrider(document, namespaceManager, _addAttributesProcessor, _appendNodeProcessor);
    }
}
