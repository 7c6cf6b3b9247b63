/*
 * Reads the settings record through the repository and exposes it raw, as a converted Settings
 * object, or as its agency id; each call queries the repository again with no caching here. It
 * also selects the vehicle admin password hash.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.DeviceConfig.Helpers;
using Minotor.Boundary.DeviceConfig.Mutators;
using Minotor.Boundary.Domain;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.DeviceConfig;

public class SettingsProvider(
    ISettingsRepository settingsRepository,
    ISettingsRecordMutator settingsRecordMutator,
    GeneralSettings generalSettings,
    ILogger<SettingsProvider> logger
) : ISettingsProvider
{
    public async Task<Settings> GetSettingsAsync()
    {
        SettingsRecord settingsRecord = await settingsRepository.GetAsync();

        return settingsRecordMutator.Convert(settingsRecord);
    }

    public async Task<SettingsRecord> GetSettingsRecordAsync()
    {
        return await settingsRepository.GetAsync();
    }

    public async Task<Guid> GetAgencyIdAsync()
    {
        var settingsRecord = await settingsRepository.GetAsync();
        return settingsRecord.AgencyId;
    }

    /// <summary>
    /// PasswordFieldSelector chooses between the general-settings hash and the passed device hash
    /// according to the password version; a null result is logged and raised as
    /// DataIntegrityException instead of being returned.
    /// </summary>
    public string GetHashedVehicleAdminPassword(PasswordVersion passwordVersion, string deviceSecurityAdminPasswordHashed)
    {
        var adminPassword = PasswordFieldSelector.SelectPasswordField(
            passwordVersion,
            generalSettings.VehicleAdminPasswordMD5Hash,
            deviceSecurityAdminPasswordHashed
        );
        if (adminPassword == null)
        {
            logger.LogError("VideoManager has not provided a vehicle admin password hash");
            throw new DataIntegrityException("VideoManager has not provided a vehicle admin password hash");
        }

        return adminPassword;
    }
}
