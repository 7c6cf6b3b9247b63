/*
 * Converts one stored Wi-Fi network into a hotspot through the injected mapper, relying on a
 * registered WifiNetwork-to-WifiHotspot map.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
	public class WifiProfileNetworkRecordMutator : IWifiProfileNetworkRecordMutator
	{
		private readonly IMapper _mapper;

		public WifiProfileNetworkRecordMutator(IMapper mapper)
		{
			_mapper = mapper;
		}

		public WifiHotspot Convert(WifiNetwork source)
		{
			return _mapper.Map<WifiHotspot>(source);
		}
	}
}
