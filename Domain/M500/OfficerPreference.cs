/*
 * One name/value preference pair, set by the constructor or an object initializer.
 */
namespace Minotor.Boundary.Domain.M500;

public class OfficerPreference
{
    public OfficerPreference(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get;  init; }

    public string Value {get; init; }
}
