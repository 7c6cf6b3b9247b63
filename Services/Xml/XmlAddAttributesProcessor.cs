/*
 * Copies the source element's attributes onto every element in the target list, adding only names
 * the target lacks. Existing values are never overwritten.
 */
using System.Linq;
using System.Xml;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.Xml;

public class XmlAddAttributesProcessor : XmlOverrideProcessorBase
{
    private readonly ILogger<XmlAddAttributesProcessor> _logger;

    public XmlAddAttributesProcessor(ILogger<XmlAddAttributesProcessor> logger)
    {
        _logger = logger;
    }

    protected override void ProcessWithSource(XmlNodeList target, XmlElement source)
    {
        // A source without attributes is logged, and no target is changed.
        if (!source.HasAttributes)
        {
            _logger.LogWarning("Source XmlElement does not have any attributes: " + source.OuterXml);
            return;
        }

        var targetEnum = target.GetEnumerator();
        while (targetEnum.MoveNext())
        {
            // Non-element nodes and elements without an attribute collection are skipped.
            if (!(targetEnum.Current is XmlElement targetElem) || targetElem.Attributes == null)
            {
                continue;
            }

            foreach (var sourceAttribute in source.Attributes.Cast<XmlAttribute>())
            {
                // E.g. with source a="1" b="2" and target a="x", the target ends as a="x" b="2".
                if (targetElem.Attributes[sourceAttribute.Name] == null)
                {
                    targetElem.SetAttribute(sourceAttribute.Name, sourceAttribute.Value);
                }
            }
        }
    }
}
