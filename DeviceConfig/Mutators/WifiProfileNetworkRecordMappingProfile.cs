/*
 * Maps a stored Wi-Fi network to a device hotspot. The raw SSID bytes are decoded as UTF-8 text,
 * KeyText becomes the password, and other members map by name.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using System.Text;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
	public class WifiProfileNetworkRecordMappingProfile : Profile
	{
		public WifiProfileNetworkRecordMappingProfile()
		{
			Init();
		}

		private void Init()
		{
			CreateMap<WifiNetwork, WifiHotspot>()
				.ForMember(dest => dest.SSID, opt => opt.MapFrom(src => Encoding.UTF8.GetString(src.Ssid)))
				.ForMember(dest => dest.Password, opt => opt.MapFrom(src => src.KeyText));
		}
	}
}
