/*
 * Holds the namespace and the ordered override directives. Directives starts empty, so an
 * unconfigured instance makes Override return the source unchanged.
 */
using System.Collections.Generic;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Services;
public class XmlOverrideSettings
{
    public string Namespace { get; set; }
    public IList<XmlOverrideDirective> Directives { get; set; } = new List<XmlOverrideDirective>();
}
