/*
 * Contract that reads the stored settings row into settings and into firmware settings.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
	public interface ISettingsRecordMutator
	{
		Settings Convert(SettingsRecord source);

		FirmwareSettings ConvertFirmwareSettings(SettingsRecord source);
	}
}
