using System.Threading.Tasks;

namespace Minotor.Boundary.Services;

/// <summary>
/// Applies a device profile's XML override directives to a serialized configuration.
/// </summary>
public interface IXmlConfigOverrideService
{
    string Override(string source, XmlOverrideSettings settings);

    Task<string> OverrideAsync(string source, XmlOverrideSettings settings);
}
