/*
 * Holds a device profile's configuration, in which exactly one of the four per-type configurations
 * is set and WGConfig refers to that one. The JSON constructor enforces this for deserialized
 * data, and each single-argument constructor routes through it.
 */
using Minotor.Boundary.DeviceConfig.Bodyworn.V700;
using Minotor.Boundary.DeviceConfig.Bodyworn.SVX;
using Minotor.Boundary.DeviceConfig.Vehicles.M500;
using Minotor.Boundary.DeviceConfig.Vehicles.M500E;
using Newtonsoft.Json;
using System.Linq;

namespace Minotor.Boundary.DeviceConfig
{
	public class DeviceProfileConfiguration
	{
		[JsonConstructor]
		public DeviceProfileConfiguration(DeviceProfileM500Config m500, DeviceProfileV700Config v700, DeviceProfileM500EConfig m500e, DeviceProfileSvxConfig svx)
		{
			// Counts the non-null arguments: two or more throw here, and none falls through to the
			// final else below, so every instance has exactly one set.
			if ((new object[] { m500, v700, m500e, svx }).Count(x => x != null) > 1)
				throw new DataIntegrityException("Only one configuration type can be defined: M500, M500E, SVX or V700");

			M500 = m500;
			V700 = v700;
			M500E = m500e;
			SVX = svx;

			if (m500 != null)
				WGConfig = M500;
			else if (v700 != null)
				WGConfig = V700;
			else if (m500e != null)
				WGConfig = M500E;
			else if (svx != null)
				WGConfig = SVX;
			else
				throw new DataIntegrityException("At least one configuration type must be defined: M500, V700, SVX or M500E");
		}

		public DeviceProfileConfiguration(DeviceProfileM500Config m500) : this(m500, null, null, null) { }

		public DeviceProfileConfiguration(DeviceProfileV700Config v700) : this(null, v700, null, null) { }

		public DeviceProfileConfiguration(DeviceProfileM500EConfig m500e) : this(null, null, m500e, null) { }

		public DeviceProfileConfiguration(DeviceProfileSvxConfig svx) : this(null, null, null, svx) { }

		public DeviceProfileWGConfig WGConfig { get; }

		public DeviceProfileM500Config M500 { get; }

		public DeviceProfileM500EConfig M500E { get; }

		public DeviceProfileV700Config V700 { get; }

		public DeviceProfileSvxConfig SVX { get; }

		/// <summary>
		/// Settable and untouched by the constructors, so it stays null unless assigned afterwards.
		/// </summary>
		public string JsonOverrides { get; set; }

		/// <summary>
		/// Reads ParEnabled from whichever of M500, M500E or SVX is set; a V700-only profile
		/// returns false.
		/// </summary>
		public bool IsParEnabled()
		{
			if (M500 != null)
				return M500.ParEnabled;

			if (M500E != null)
				return M500E.ParEnabled;

			if (SVX != null)
				return SVX.ParEnabled;

			return false;
		}
	}
}
