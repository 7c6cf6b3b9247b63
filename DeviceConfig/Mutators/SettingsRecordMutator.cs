/*
 * Maps a settings record through the injected mapper to Settings or to FirmwareSettings. It relies
 * on a profile such as SettingsMappingProfile being registered for both maps.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
	public class SettingsRecordMutator : ISettingsRecordMutator
	{
		private readonly IMapper _mapper;

		public SettingsRecordMutator(IMapper mapper)
		{
			_mapper = mapper;
		}

		public Settings Convert(SettingsRecord source)
		{
			return _mapper.Map<Settings>(source);
		}

		public FirmwareSettings ConvertFirmwareSettings(SettingsRecord source)
		{
			return _mapper.Map<FirmwareSettings>(source);
		}
	}
}
