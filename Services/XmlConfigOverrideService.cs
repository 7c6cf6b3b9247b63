using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Minotor.Boundary.Services.Mutators;
using Minotor.Boundary.Services.Xml;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services;

public class XmlConfigOverrideService : IXmlConfigOverrideService
{
    private readonly XmlOverriderFactory _overriderFactory;
    private readonly IXmlOverrideActionMutator _actionMutator;
    private readonly ILogger<XmlConfigOverrideService> _logger;

    public XmlConfigOverrideService(
        XmlOverriderFactory overriderFactory, 
        IXmlOverrideActionMutator actionMutator,
        ILogger<XmlConfigOverrideService> logger)
    {
        _overriderFactory = overriderFactory;
        _actionMutator = actionMutator;
        _logger = logger;
    }

    /// <summary>
    ///     Applies all of `directives` to `source` and returns the result.
    /// </summary>
    /// <param name="source">String containing the XML to override</param>
    /// <param name="settings">XmlOverrideSettings object containing override configuration settings</param>
    /// <returns>Resulting document from applying the directives to the source</returns>
    public string Override(string source, XmlOverrideSettings settings)
    {
        // With no directives the source is returned unchanged, and the XML is never parsed.
        if (!settings.Directives.Any())
        {
            return source;
        }

        var overrider = _overriderFactory.Create(source, settings.Namespace);
        foreach (var directive in settings.Directives)
        {
            // Directives are checked one at a time during application, so a bad directive after
            // good ones throws before anything is written out.
            if (directive.XPath == null)
            {
                throw new InvalidDataException("XmlOverrideDirective has no XPath defined");
            }

            if (directive.Action == null)
            {
                throw new InvalidDataException("XmlOverrideDirective has no Action defined");
            }

            // Convert action from domain type to override action type
            var action = _actionMutator.Convert(directive.Action);
            _logger.LogDebug($"Applying action {action} to XPath '{directive.XPath}' with input XML: {directive.Xml}");

            // Directives apply in list order against the same document, so a later XPath sees the
            // changes of earlier ones.
            overrider.ApplyToXPath(directive.XPath, action, directive.Xml);
        }

        var sb = new StringBuilder();

        using var sw = new StringWriter(sb);
        overrider.WriteTo(sw);

        return sb.ToString();
    }

    /// <summary>
    ///     Applies all of `directives` to `source` asynchronously and returns the result.
    /// </summary>
    /// <param name="source">String containing the XML to override</param>
    /// <param name="settings">XmlOverrideSettings object containing override configuration settings</param>
    /// <returns>Resulting document from applying the directives to the source</returns>
    public Task<string> OverrideAsync(string source, XmlOverrideSettings settings)
    {
        // Runs synchronously; the task is already complete when returned.
        return Task.FromResult(this.Override(source, settings));
    }
}
