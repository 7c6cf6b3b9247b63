namespace Minotor.Boundary.Services.Xml;

/// <summary>
/// One value per override processor.
/// </summary>
public enum XmlOverrideActionType
{
    AddAttributes,
    AppendNode
}
