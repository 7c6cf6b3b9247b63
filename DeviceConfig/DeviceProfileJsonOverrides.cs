/*
 * Wraps a settable list of XML override directives under the Xml property.
 */
using Minotor.Boundary.Domain;
using System.Collections.Generic;

namespace Minotor.Boundary.DeviceConfig
{
	public class DeviceProfileJsonOverrides
    {
		public IList<XmlOverrideDirective> Xml { get; set; }
    }
}
