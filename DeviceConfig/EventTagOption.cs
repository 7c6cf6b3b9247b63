/*
 * One selectable choice of an event tag; the primary constructor seeds each init-only property,
 * which an object initializer may still override.
 */
namespace Minotor.Boundary.DeviceConfig;

public class EventTagOption(int order, string label, string value, bool critical, bool @default)
{
    public int Order { get; init; } = order;
    public bool Default { get; init; } = @default;

    public string Value { get; init; } = value;
    public string Label { get; init; } = label;
    public bool Critical { get; init; } = critical;
}
