/*
 * Converts a stored, possibly null override action to its processor type.
 */
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services.Xml;

namespace Minotor.Boundary.Services.Mutators;

public interface IXmlOverrideActionMutator
{
    XmlOverrideActionType Convert(XmlOverrideAction? action);
}
