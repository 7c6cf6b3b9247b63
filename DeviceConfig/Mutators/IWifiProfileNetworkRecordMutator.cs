/*
 * Contract converting a stored Wi-Fi network into a hotspot entry.
 */
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
	public interface IWifiProfileNetworkRecordMutator
	{
		WifiHotspot Convert(WifiNetwork source);
	}
}
