/*
 * Describes one event tag definition, usually made through MakeEventTag; every property is
 * init-only except ListPosition, which can change after creation so tags can be reordered.
 */
namespace Minotor.Boundary.DeviceConfig;

public class EventTag
{
    public string Identifier { get; init; }
    public string Label { get; init; }
    public bool IsEventCategory { get; init; }
    /// <summary>
    /// Inside this class the simple name ValueType means the nested enum, not System.ValueType.
    /// </summary>
    public ValueType Type { get; init; }
    public bool Required { get; init; }
    public int Timeout { get; init; }
    public int ListPosition { get; set; }

    public EventTagOption[] Options { get; init; }

    /// <summary>
    /// Options is null when the caller omits it.
    /// </summary>
    public static EventTag MakeEventTag(int listPosition, string identifier, string label, bool isEventCategory,
        ValueType type, bool required, int timeout, EventTagOption[] options = null) =>
        new()
        {
            Identifier = identifier,
            Label = label,
            IsEventCategory = isEventCategory,
            Type = type,
            Required = required,
            Timeout = timeout,
            ListPosition = listPosition,
            Options = options
        };

    public enum ValueType
    {
        Option,
        Alphanumeric,
        Numeric
    }
}
