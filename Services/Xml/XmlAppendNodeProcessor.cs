/*
 * Inserts the source as the next sibling of the first matched node only. An empty match list, or a
 * node without a parent, changes nothing.
 */
using System.Xml;

namespace Minotor.Boundary.Services.Xml;

public class XmlAppendNodeProcessor : XmlOverrideProcessorBase
{
    protected override void ProcessWithSource(XmlNodeList target, XmlElement source)
    {
        if (target.Count == 0)
        {
            return;
        }

        var firstNode = target[0];
        firstNode?.ParentNode?.InsertAfter(source, firstNode);
    }
}
