/*
 * Holds one settings row as a record: the positional members and the attributed properties bind to
 * snake_case columns through Column attributes, and a larger group marked NotMapped is skipped by
 * the mapper. Id and Version pass to RecordBase through the primary constructor. The parameterless
 * constructor supplies defaults, so an instance can be created first and its properties filled in
 * afterwards. Mapped and unmapped values sit on the same object, but only the mapped ones
 * round-trip through the table.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// The property: target places each Column attribute on the generated init-only property rather
/// than on the constructor parameter; without it the attribute would sit on the parameter, where
/// property-based mapping does not see it. Id and Version carry no Column attribute and go straight
/// to RecordBase. Because this is a record, equality compares every field, including the settable
/// properties below, so changing any one of them makes an otherwise identical instance unequal.
/// </summary>
public record SettingsRecord(
    long Id,
    long Version,
    // Installation
    [property: Column("default_anonymous_link_expiry_time")] int DefaultAnonymousLinkExpiryTime,
    [property: Column("web_server_config")] string WebServerConfig,
    // Localisation
    [property: Column("wg_default_locale")] string WGDefaultLocale,
    // Agency
    [property: Column("agency_id")] Guid AgencyId)
    : RecordBase(Id, Version)
{
    #region Specific settings cache table fields

    /// <summary>
    /// The int? and long? properties in this region can hold null from an empty column, which a
    /// plain int would not accept; for example, FilesystemWarningLevelPercent reads as null, not 0,
    /// when its column has no value.
    /// </summary>
    [Column("filesystem_warning_level_percent")]
    public int? FilesystemWarningLevelPercent { get; set; }

    [Column("playback_reason_required_secs_since_recorded")]
    public int? PlaybackReasonRequiredSecsSinceRecorded { get; set; }

    [Column("default_anonymous_link_email")]
    public string? DefaultAnonymousLinkEmail { get; set; }

    [Column("default_anonymous_link_permissions")]
    public int? DefaultAnonymousLinkPermissions { get; set; }

    [Column("download_throttle_size")]
    public long? DownloadThrottleSize { get; set; }

    /// <summary>
    /// Non-nullable bool and enum columns start at false and at AutoExportMode's zero value on a
    /// new instance until a row or a caller sets them.
    /// </summary>
    [Column("enable_mothballed_downloads")]
    public bool EnableMothballedDownloads { get; set; }

    [Column("auto_file_export_mode")]
    public AutoExportMode AutoFileExportMode { get; set; }

    [Column("auto_file_export_path")]
    public string? AutoFileExportPath { get; set; }

    [Column("auto_file_export_name")]
    public string? AutoFileExportName { get; set; }

    /// <summary>
    /// The encrypted and hashed forms are separate columns; this record only stores the strings it
    /// is given and does no encoding of its own.
    /// </summary>
    [Column("device_security_admin_password_encrypted")]
    public string? DeviceSecurityAdminPasswordEncrypted { get; set; }

    [Column("device_security_admin_password_hashed")]
    public string? DeviceSecurityAdminPasswordHashed { get; set; }

    [Column("firmware_auto_upgrade_enabled")]
    public bool FirmwareAutoUpgradeEnabled { get; set; }

    [Column("firmware_vehicle_auto_upgrade_enabled")]
    public bool VehicleAutoUpgradeEnabled { get; set; }

    /// <summary>
    /// Configuration columns like these are kept as opaque strings; the record does not check their
    /// contents.
    /// </summary>
    [Column("usb_transfer_config")]
    public string? UsbTransferConfig { get; set; }

    [Column("vma_security_config")]
    public string? VmaSecurityConfig { get; set; }

    #endregion

    #region Specific settings cache non-mapped columns

    /// <summary>
    /// Every property marked NotMapped is skipped when the record is read or written, so on a
    /// loaded record these keep their defaults (false, 0, null, DateTime.MinValue) until code
    /// assigns them; they still count in record equality and are copied by with expressions.
    /// </summary>
    [NotMapped]
    public bool CanOverrideDvdMedia { get; set; }

    [NotMapped]
    public bool VdsCentralManager { get; set; }

    [NotMapped]
    public bool VdsConnectToServer { get; set; }

    [NotMapped]
    public string? VdsSiteIdentifier { get; set; }

    [NotMapped]
    public string? VdsSitePassword { get; set; }

    [NotMapped]
    public string? VdsServerRmiHost { get; set; }

    /// <summary>
    /// No range check applies to port or time values in this class; a default instance has
    /// VdsServerRmiPort 0.
    /// </summary>
    [NotMapped]
    public int VdsServerRmiPort { get; set; }

    [NotMapped]
    public bool VdsServerRmiUseSsl { get; set; }

    [NotMapped]
    public bool VdsFetchSiteSecret { get; set; }

    [NotMapped]
    public bool VdsAutoFetchMetadata { get; set; }

    [NotMapped]
    public bool VdsCongestionWarningEnabled { get; set; }

    [NotMapped]
    public int VdsCongestionWarningTimeHours { get; set; }

    [NotMapped]
    public bool VdsAutoCancelEnabled { get; set; }

    [NotMapped]
    public int VdsAutoCancelTimeHours { get; set; }

    [NotMapped]
    public bool VdsShareKeyConfiguration { get; set; }

    [NotMapped]
    public bool VdsReplicateRoles { get; set; }

    [NotMapped]
    public bool VdsReplicateUsers { get; set; }

    [NotMapped]
    public bool VdsReplicateDeviceProfiles { get; set; }

    [NotMapped]
    public bool VdsReplicateWifiProfiles { get; set; }

    [NotMapped]
    public bool VdsReplicateVideoDeletionPolicies { get; set; }

    [NotMapped]
    public bool VdsReplicateReportDeletionPolicies { get; set; }

    [NotMapped]
    public bool VdsReplicateExportDeletionPolicies { get; set; }

    [NotMapped]
    public bool VdsReplicateIncidentDeletionPolicies { get; set; }

    [NotMapped]
    public bool VdsReplicateAuditLogsDeletionPolicies { get; set; }

    [NotMapped]
    public bool VdsReplicateUserDefinedFields { get; set; }

    [NotMapped]
    public bool VdsReplicateDeviceImages { get; set; }

    [NotMapped]
    public bool VdsEnableOldSslProtocols { get; set; }

    [NotMapped]
    public bool VdsSynchroniseSiteClocks { get; set; }

    [NotMapped]
    public bool DeviceDiscoveryEnabled { get; set; }

    [NotMapped]
    public bool TouchAssignFullBatteryRequired { get; set; }

    [NotMapped]
    public int TouchAssignMinChargeTimeMinutes { get; set; }

    [NotMapped]
    public bool ShowQrCodeBootstrapScreen { get; set; }

    [NotMapped]
    public bool DeviceFootageSigningEnabled { get; set; }

    [NotMapped]
    public bool DcAutoUpgradeEnabled { get; set; }

    /// <summary>
    /// Window start and end are independent ints; nothing here orders them or limits their range.
    /// </summary>
    [NotMapped]
    public int DcAutoUpgradeWindowStartTime { get; set; }

    [NotMapped]
    public int DcAutoUpgradeWindowEndTime { get; set; }

    [NotMapped]
    public bool EcAutoUpgradeEnabled { get; set; }

    [NotMapped]
    public bool FirmwareUseLatestByDefault { get; set; }

    [NotMapped]
    public bool PartialChargeBattery { get; set; }

    [NotMapped]
    public bool DeviceExpectConnectivityOnCharger { get; set; }

    [NotMapped]
    public int DeviceConnectionLossRestartTime { get; set; }

    [NotMapped]
    public bool ShiftLongFieldTrips { get; set; }

    [NotMapped]
    public int MaxShiftTimeMinutes { get; set; }

    /// <summary>
    /// BackupInterval is a long while the retention counts are ints; no unit conversion happens in
    /// this class.
    /// </summary>
    [NotMapped]
    public long BackupInterval { get; set; }

    [NotMapped]
    public int BackupRetainDays { get; set; }

    [NotMapped]
    public int BackupRetainHours { get; set; }

    [NotMapped]
    public bool BackupAvoidBusyTimes { get; set; }

    [NotMapped]
    public int SessionTimeout { get; set; }

    [NotMapped]
    public bool UseMaps { get; set; }

    [NotMapped]
    public string? MapsApiKey { get; set; }

    [NotMapped]
    public string? OsmTileServerUrl { get; set; }

    [NotMapped]
    public string? ArcGisServerUrl { get; set; }

    [NotMapped]
    public string? ArcGisTileServerUrl { get; set; }

    [NotMapped]
    public string? ArcGisAuthUrl { get; set; }

    [NotMapped]
    public string? ArcGisClientId { get; set; }

    [NotMapped]
    public string? ArcGisClientSecret { get; set; }

    [NotMapped]
    public string? NominatimServerUrl { get; set; }

    [NotMapped]
    public string? NominatimApiKey { get; set; }

    [NotMapped]
    public string? WebLoginWarning { get; set; }

    [NotMapped]
    public bool RequireUserAgreement { get; set; }

    [NotMapped]
    public string? UserAgreementTitle { get; set; }

    [NotMapped]
    public string? WebLoginUserAgreement { get; set; }

    [NotMapped]
    public string? UserAgreementAcceptanceText { get; set; }

    /// <summary>
    /// Being a non-nullable DateTime, an unset value is DateTime.MinValue rather than null, so a
    /// comparison treats "never set" as the earliest possible time.
    /// </summary>
    [NotMapped]
    public DateTime LastUserAgreementChange { get; set; }

    [NotMapped]
    public int ReportsAutoDeleteMinAge { get; set; }

    [NotMapped]
    public bool RtspServerEnabled { get; set; }

    [NotMapped]
    public string? RtspServerUser { get; set; }

    [NotMapped]
    public string? RtspServerPass { get; set; }

    [NotMapped]
    public int RtspServerPort { get; set; }

    [NotMapped]
    public bool RtspHistoricFootage { get; set; }

    [NotMapped]
    public bool RtspAutoChannelAssignmentEnabled { get; set; }

    [NotMapped]
    public bool IncidentAutoExportEnabled { get; set; }

    [NotMapped]
    public bool ExportsHardwareAccelerated { get; set; }

    [NotMapped]
    public string? ServerLocale { get; set; }

    [NotMapped]
    public bool UseServerLocaleForLogin { get; set; }

    [NotMapped]
    public bool ExternalAppConfigEnabled { get; set; }

    [NotMapped]
    public string? CCPatrolVaultConfig { get; set; }

    [NotMapped]
    public bool FileSpaceFootageThresholdEnabled { get; set; }

    [NotMapped]
    public int FileSpaceFootageThreshold { get; set; }

    [NotMapped]
    public bool FileSpaceExportThresholdEnabled { get; set; }

    [NotMapped]
    public int FileSpaceExportThreshold { get; set; }

    [NotMapped]
    public bool FileSpaceBackupThresholdEnabled { get; set; }

    [NotMapped]
    public int FileSpaceBackupThreshold { get; set; }

    [NotMapped]
    public string? ThumbnailExpressionAudio { get; set; }

    [NotMapped]
    public string? ThumbnailExpressionPdf { get; set; }

    [NotMapped]
    public string? ThumbnailExpressionOther { get; set; }

    [NotMapped]
    public bool ElevationRequiresPassword { get; set; }

    [NotMapped]
    public int ElevationTimeoutMinutes { get; set; }

    [NotMapped]
    public bool WatermarkSignature { get; set; }

    [NotMapped]
    public bool WatermarkUsernameAndDatetime { get; set; }

    [NotMapped]
    public int VideosScheduledDeletedInSecs { get; set; }

    [NotMapped]
    public string? BluetoothMacAddressRange { get; set; }

    [NotMapped]
    public bool GroupIncidentClipsByRecording { get; set; }

    [NotMapped]
    public bool ServerUseWebSocketFeeds { get; set; }

    [NotMapped]
    public bool DownloadOldestFilesFirst { get; set; }

    #endregion

    /// <summary>
    /// Chains to the primary constructor, so RecordBase still receives Id 0 and Version 0.
    /// WebServerConfig starts as the empty JSON object text and the locale as en. AgencyId is a new
    /// Guid on every call, so two records built this way differ in that field and are never equal
    /// by record equality.
    /// </summary>
    public SettingsRecord() : this(
        Id: 0,
        Version: 0,
        DefaultAnonymousLinkExpiryTime: 0,
        WebServerConfig: "{}",
        WGDefaultLocale: "en",
        AgencyId: Guid.NewGuid())
    {
    }
}
