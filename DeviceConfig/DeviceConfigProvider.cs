/*
 * Assembles a device's configuration from its device record, the global settings, custom field
 * records, the local basestation and certificate records, then stamps it with a content hash.
 * Lookups by did and by numeric id both end in CreateDeviceConfigAsync. A revision request builds
 * a fresh config and caches it for three seconds under the did and password version. A config
 * request by did returns that cached instance when present, and otherwise builds a new one without
 * caching it.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.DeviceConfig.Mutators;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Minotor.Boundary.DeviceConfig
{
	public class DeviceConfigProvider : IDeviceConfigProvider
	{
		/// <summary>
		/// Lifetime in seconds of a cached config; a read more than three seconds after the
		/// matching revision request is rebuilt from storage.
		/// </summary>
		private const int DefaultCacheValidityDurationSec = 3;

		private readonly EntityRepositoryFactory _entityRepositoryFactory;
		private readonly IDeviceRecordMutator _deviceRecordMutator;
		private readonly ICustomFieldRecordMutator _customFieldRecordMutator;
		private readonly IDeviceConfigRevisionGenerator _configRevisionGenerator;
		private readonly NetworkSettingsBuilderFactory _networkSettingsBuilderFactory;
		private readonly IOfficerDetailsMutator _officerDetailsMutator;
		private readonly IAssignmentInfoBuilder _assignmentInfoBuilder;
		private readonly Domain.GeneralSettings _generalSettings;
		private readonly ILogger<DeviceConfigProvider> _logger;
		private readonly IIdentityTokenService _identityTokenService;
		private readonly ISettingsProvider _settingsProvider;
		private readonly IStoredCertificateConverter _certificateConverter;
		private readonly IMemoryCache _deviceConfigCache;

		public DeviceConfigProvider(EntityRepositoryFactory entityRepositoryFactory,
									 IDeviceRecordMutator deviceRecordMutator,
									 ICustomFieldRecordMutator customFieldRecordMutator,
									 IDeviceConfigRevisionGenerator configRevisionGenerator,
									 NetworkSettingsBuilderFactory networkSettingsBuilderFactory,
									 IOfficerDetailsMutator officerDetailsMutator,
									 IAssignmentInfoBuilder assignmentInfoBuilder,
									 Domain.GeneralSettings generalSettings,
									 ILogger<DeviceConfigProvider> logger,
									 IIdentityTokenService identityTokenService,
									 ISettingsProvider settingsProvider,
									 IStoredCertificateConverter certificateConverter,
									 IMemoryCache deviceConfigCache)
		{
			_entityRepositoryFactory = entityRepositoryFactory;
			_deviceRecordMutator = deviceRecordMutator;
			_customFieldRecordMutator = customFieldRecordMutator;
			_configRevisionGenerator = configRevisionGenerator;
			_networkSettingsBuilderFactory = networkSettingsBuilderFactory;
			_officerDetailsMutator = officerDetailsMutator;
			_assignmentInfoBuilder = assignmentInfoBuilder;
			_generalSettings = generalSettings;

			_logger = logger;
			_identityTokenService = identityTokenService;
			_settingsProvider = settingsProvider;
			_certificateConverter = certificateConverter;
			_deviceConfigCache = deviceConfigCache;
		}

		/// <summary>
		/// Always builds from storage and then stores the result, so a did read for the same
		/// version within the cache lifetime gets this same instance and the same ContentsRevision.
		/// </summary>
		public async Task<string> GetDeviceConfigRevisionAsync(string did, PasswordVersion passwordVersion)
		{
			_logger.LogInformation("Generating configuration revision of device by Did: {Did}...", did);

			var deviceConfig = await LoadDeviceConfigAsync(did, passwordVersion);

			CacheDeviceConfig(did, passwordVersion, deviceConfig);

			return deviceConfig.ContentsRevision;
		}

		public async Task<DeviceConfig> GetDeviceConfigAsync(string did, PasswordVersion passwordVersion)
		{
			_logger.LogInformation("Retrieving configuration of device by Did: {Did}...", did);

			return await ReadDeviceConfigAsync(did, passwordVersion);
		}

		public async Task<DeviceConfig> GetDeviceConfigAsync(long deviceId, PasswordVersion passwordVersion)
		{
			_logger.LogInformation("Retrieving configuration of device by ID: {DeviceId}...", deviceId);

			var deviceRecord = await GetDeviceRecordAsync(deviceId);
			if (deviceRecord != null)
				return await CreateDeviceConfigAsync(deviceRecord, passwordVersion);

			_logger.LogError("No device found by id '{DeviceId}'", deviceId);
			throw new DataIntegrityException($"No configuration exists for device with id '{deviceId}'");
		}

		/// <summary>
		/// Missing or unparsable profiles and a missing local basestation throw
		/// DataIntegrityException to the caller, while a failure in assignment info is only logged.
		/// </summary>
		private async Task<DeviceConfig> CreateDeviceConfigAsync(DeviceRecord deviceRecord, PasswordVersion passwordVersion)
		{
			var settingsRecord = await _settingsProvider.GetSettingsRecordAsync();
			var configurationId = _deviceRecordMutator.ConvertToConfigurationId(deviceRecord);
			var deviceProfile = GetDeviceProfile(deviceRecord);
			var deviceProfileConfig = deviceProfile.Configuration.WGConfig;
			// The profile's selected event tag names pick which custom field records become event
			// tags; null or empty names mean no query and no tags.
			var customFields = await GetCustomFieldsAsync(deviceProfileConfig.SelectedEventTags);
			var networkSettings = await CreateNetworkSettingsAsync(deviceRecord, deviceProfile);
			var basestationGuid = await GetLocalBasestationGuidAsync();
			// ToArray forces the lazy iterator here, so every event tag is converted and numbered
			// before the config is constructed.
			var eventTags = CreateEventTags(customFields).ToArray();
			var assignedOfficerDetails = GetAssignedOfficerDetails(deviceRecord);
			var certificateSecurityConfig = await GetCertificateSecurityConfigAsync();
			// The admin password hash is chosen from the stored hashed password according to the
			// requested password version, which is why cache keys include the version.
			var config = new DeviceConfig(configurationId,
										   settingsRecord.AgencyId,
										   deviceRecord.ShortId,
										   _settingsProvider.GetHashedVehicleAdminPassword(passwordVersion, settingsRecord.DeviceSecurityAdminPasswordHashed),
										   deviceProfile,
										   networkSettings,
										   basestationGuid,
										   eventTags,
										   assignedOfficerDetails,
										   settingsRecord.WGDefaultLocale,
										   certificateSecurityConfig)
			{
				RfidConfig = _generalSettings.RfidConfig
			};

			// Only profiles whose IsParEnabled returns true get an identity token; otherwise
			// IdentityToken stays null.
			if (deviceProfile.Configuration.IsParEnabled())
			{
				config.IdentityToken = await _identityTokenService.GetOrCreateParIdentityTokenAsync(deviceRecord);
			}

			// The revision is computed before AssignmentInfo is attached, so the hash sees
			// AssignmentInfo as null, and a change in assignment alone does not alter
			// ContentsRevision.
			config.ContentsRevision = _configRevisionGenerator.Generate(config);

			// A failure building assignment info, such as a vehicle device with no assigned
			// operator, is logged and swallowed, and the config is returned with AssignmentInfo
			// left null.
			try
			{
				config.AssignmentInfo = GetAssignmentInfo(deviceRecord);
				config.AssignmentInfo.BasestationUuid = basestationGuid;
			}
			catch (Exception ex)
			{
				_logger.LogError("Unable to create Assignment Info: {ExMessage}", ex.Message);
				_logger.LogDebug(ex, null);
			}
			return config;
		}

		/// <summary>
		/// Looks up a non-withdrawn stored certificate tagged VmaRetention; when FindAsync returns
		/// none, the PEM is an empty string rather than null.
		/// </summary>
		private async Task<CertificateSecurityConfig> GetCertificateSecurityConfigAsync()
		{
			var settings = await _settingsProvider.GetSettingsAsync();
			var retentionCertificateRecord =
				await _entityRepositoryFactory
					.Create<StoredCertificateRecord>()
					.FindAsync(x => x.CertificateTypes != null
									 && x.CertificateTypes.Any(y => y.Type == StoredCertificateType.VmaRetention)
									 && x.WithdrawnOn == null);

			var certAuth = retentionCertificateRecord != null
				? _certificateConverter.ConvertToPem(retentionCertificateRecord)
				: string.Empty;

			return new CertificateSecurityConfig
			{
				SecurityMode = settings.DeviceSecurityMode,
				VideoManagerCertificateAuthorityPem = certAuth
			};
		}

		/// <summary>
		/// A device with no assigned operator yields a null Operator; otherwise the operator is
		/// converted with the fixed "default" argument and a true flag.
		/// </summary>
		private OfficerDetails GetAssignedOfficerDetails(DeviceRecord deviceRecord)
		{
			return deviceRecord.AssignedOperator != null ?
				_officerDetailsMutator.Convert(deviceRecord.AssignedOperator, deviceRecord.DeviceType, "default", true) :
				null;
		}

		private async Task<NetworkSettings> CreateNetworkSettingsAsync(DeviceRecord deviceRecord, DeviceProfile deviceProfile)
		{
			var networkSettingsBuilder = _networkSettingsBuilderFactory.Create(deviceProfile.Configuration);
			return await networkSettingsBuilder.BuildAsync(deviceRecord, deviceProfile.Configuration.WGConfig);
		}

		private async Task<DeviceRecord> GetDeviceRecordAsync(long deviceId)
		{
			return await _entityRepositoryFactory
				.CreateDeviceRepository()
				.GetDeviceAsync(deviceId);
		}

		private async Task<DeviceRecord> GetDeviceRecordAsync(string did)
		{
			return await _entityRepositoryFactory
				.CreateDeviceRepository()
				.GetDeviceAsync(did);
		}

		/// <summary>
		/// Logs and throws DataIntegrityException when the record has no profile or when its
		/// conversion returns null; a profile without a name gets "n/a".
		/// </summary>
		private DeviceProfile GetDeviceProfile(DeviceRecord deviceRecord)
		{
			var deviceDid = deviceRecord.LongId;
			var deviceProfileRecord = deviceRecord.DeviceProfile;
			if (deviceProfileRecord == null)
			{
				var msg = "No device profile exists for device did '" + deviceDid + "'";
				_logger.LogError(msg);
				throw new DataIntegrityException(msg);
			}

			var deviceProfileConfig = _deviceRecordMutator.Convert(deviceProfileRecord);
			if (deviceProfileConfig == null)
			{
				var msg = "Unable to parse device profile for device did '" + deviceDid + "'";
				_logger.LogError(msg);
				throw new DataIntegrityException(msg);
			}

			return new DeviceProfile(deviceProfileRecord.Name ?? "n/a", deviceProfileConfig);
		}

		/// <summary>
		/// DeviceProfile is dereferenced without a check because GetDeviceProfile has already
		/// thrown for a null profile. A missing VehicleConfigChangedTime becomes DateTime.MinValue,
		/// and missing related records become null identifiers, leaving the builder to decide which
		/// nulls it accepts.
		/// </summary>
		private AssignmentInfoBase GetAssignmentInfo(DeviceRecord deviceRecord)
		{
			return _assignmentInfoBuilder.Build(deviceRecord.DeviceType,
				deviceRecord.AssignmentState,
				deviceRecord.DeviceProfile.Uuid,
				deviceRecord.VehicleConfigChangedTime ?? DateTime.MinValue,
				deviceRecord.DefaultOwner?.Uuid,
				deviceRecord.AssignedOperator?.Uuid,
				deviceRecord.VehicleNetworkProfile?.Uuid,
				deviceRecord.WifiProfile?.Uuid);
		}

		/// <summary>
		/// Returns an empty sequence without querying when identifiers is null or empty; otherwise
		/// fetches non-deleted event tag records whose Name is among the identifiers.
		/// </summary>
		private Task<IEnumerable<CustomFieldRecord>> GetCustomFieldsAsync(ICollection<string> identifiers)
		{
			if (identifiers == null ||
				identifiers.Count == 0)
				return Task.FromResult<IEnumerable<CustomFieldRecord>>(Enumerable.Empty<CustomFieldRecord>());

			return _entityRepositoryFactory
					.Create<CustomFieldRecord>()
					.GetAsync(x => !x.Deleted && x.IsEventTag && identifiers.Contains(x.Name));
		}

		/// <summary>
		/// Throws DataIntegrityException when no basestation is marked local, and Guid.Parse throws
		/// FormatException if its Uuid is not a valid GUID string.
		/// </summary>
		private async Task<Guid> GetLocalBasestationGuidAsync()
		{
			var basestation = await _entityRepositoryFactory.Create<BasestationRecord>().FindAsync(x => x.IsLocal);
			if (basestation == null)
				throw new DataIntegrityException("Missing local basestation");

			return Guid.Parse(basestation.Uuid);
		}

		/// <summary>
		/// Copies the input so that the removal done while arranging leaves the caller's sequence
		/// untouched, then renumbers ListPosition from zero in arranged order, replacing the stored
		/// positions.
		/// </summary>
		private IEnumerable<EventTag> CreateEventTags(IEnumerable<CustomFieldRecord> customFieldRecords)
		{
			var customFields = new List<CustomFieldRecord>(customFieldRecords);
			var arrangedCustomFields = ArrangeCustomFieldList(customFields);

			for (var i = 0; i < arrangedCustomFields.Count; i++)
			{
				var eventTag = _customFieldRecordMutator.Convert(arrangedCustomFields[i]);
				eventTag.ListPosition = i;
				yield return eventTag;
			}
		}

		/// <summary>
		/// Moves the first record flagged IsEventCategory to the front and sorts the rest by stored
		/// ListPosition, so any further category records sort with the rest. Example: A (position
		/// 2), B (category, position 5) and C (position 1) become B, C, A, which CreateEventTags
		/// numbers 0, 1, 2.
		/// </summary>
		private static IList<CustomFieldRecord> ArrangeCustomFieldList(List<CustomFieldRecord> customFields)
		{
			var results = new List<CustomFieldRecord>();

			var eventCategory = customFields.Find(x => x.IsEventCategory);
			if (eventCategory != null)
			{
				customFields.Remove(eventCategory);
				results.Add(eventCategory);
			}

			// OrderBy is stable, so records sharing a ListPosition keep their query order.
			results.AddRange(customFields.OrderBy(x => x.ListPosition));

			return results;
		}

		private async Task<DeviceConfig> LoadDeviceConfigAsync(string did, PasswordVersion passwordVersion)
		{
			var deviceRecord = await GetDeviceRecordAsync(did);
			if (deviceRecord != null)
				return await CreateDeviceConfigAsync(deviceRecord, passwordVersion);

			_logger.LogError("No device found by DiD {Did}", did);
			throw new DataIntegrityException($"No configuration exists for device with Did '{did}'");
		}

		/// <summary>
		/// Entries expire three seconds after being set, keyed by the device's did and the password
		/// version, since the admin password hash differs by version.
		/// </summary>
		private void CacheDeviceConfig(string did, PasswordVersion passwordVersion, DeviceConfig deviceConfig)
		{
			_deviceConfigCache.Set(GetCacheKey(did, passwordVersion), deviceConfig, TimeSpan.FromSeconds(DefaultCacheValidityDurationSec));
		}

		/// <summary>
		/// The key joins the did and the password version's string form with a colon, so the same
		/// did under two versions is cached separately.
		/// </summary>
		private static string GetCacheKey(string did, PasswordVersion passwordVersion) => $"{did}:{passwordVersion}";

		private async Task<DeviceConfig> ReadDeviceConfigAsync(string did, PasswordVersion passwordVersion)
		{
			// A miss loads from storage but does not store the result; only
			// GetDeviceConfigRevisionAsync populates the cache.
			var deviceConfig = _deviceConfigCache.Get<DeviceConfig>(GetCacheKey(did, passwordVersion));
			if (deviceConfig == null)
			{
				deviceConfig = await LoadDeviceConfigAsync(did, passwordVersion);
			}
			return deviceConfig;
		}
	}
}
