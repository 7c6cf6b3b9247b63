/*
 * Actions an XML override directive names; XmlOverrideActionMutator maps each to its processor.
 */
namespace Minotor.Boundary.Domain
{
    public enum XmlOverrideAction
    {
        AddAttributes,
        AppendNode
    }
}
