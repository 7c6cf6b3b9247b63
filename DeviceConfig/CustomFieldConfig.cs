/*
 * Carries a custom field's string-keyed labels together with its list of value entries.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.DeviceConfig
{
	public class CustomFieldConfig
	{
		public IDictionary<string, string> Labels { get; set; }
		public IList<CustomFieldValueConfig> Values { get; set; }
	}
}
