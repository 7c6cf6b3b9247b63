using System;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services.Xml;

namespace Minotor.Boundary.Services.Mutators;

/// <summary>
/// Maps a stored directive action to the processor that carries it out; a missing or unknown
/// action throws.
/// </summary>
public class XmlOverrideActionMutator : IXmlOverrideActionMutator
{
    public XmlOverrideActionType Convert(XmlOverrideAction? action)
    {
        return action switch
        {
            XmlOverrideAction.AddAttributes => XmlOverrideActionType.AddAttributes,
            XmlOverrideAction.AppendNode => XmlOverrideActionType.AppendNode,
            _ => throw new ArgumentOutOfRangeException(nameof(action), action, "Unknown XML override action")
        };
    }
}
