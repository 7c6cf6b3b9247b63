/*
 * Describes one custom field value: an identifier, string-keyed labels and a critical flag.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.DeviceConfig
{
	public class CustomFieldValueConfig
	{
		public string Id { get; set; }
		public IDictionary<string, string> Labels { get; set; }
		public bool Critical { get; set; }
	}
}
