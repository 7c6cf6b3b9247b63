/*
 * Pairs a profile name with its parsed configuration; both are fixed at construction.
 */
namespace Minotor.Boundary.DeviceConfig
{
	public class DeviceProfile
	{
		public string Name { get; }

		public DeviceProfileConfiguration Configuration { get; }

		public DeviceProfile(string name, DeviceProfileConfiguration configuration)
		{
			Name = name;
			Configuration = configuration;
		}
	}
}
