/*
 * Adds vehicle-only settings to the base device profile; VehicleNetworkSettingsBuilder reads the
 * secondary upload server and DNS fields plus LocationEnabled and StreamingEnabled from it, and
 * the other fields are plain values with no logic here.
 */
using Minotor.Boundary.DeviceConfig.Enums;

namespace Minotor.Boundary.DeviceConfig.Vehicles;

public class VehicleDeviceProfileBase : DeviceProfileWGConfig
{
    /// <summary>
    /// Nullable so an absent unit stays distinct from the enum's 0 member, Celsius or Metric.
    /// </summary>
    public TemperatureUnitTypes? TemperatureUnit { get; set; }
    public DistanceUnitTypes? DistanceUnit { get; set; }

    public bool AutoLogoutOnShutdown { get; set; }
    /// <summary>
    /// Nullable, so a missing login mode is distinct from any defined mode.
    /// </summary>
    public DeviceProfileWGLoginMode? LoginMode { get; set; }

    public bool GpsIncludeVehicleSpeedInMetadataFile { get; set; }

    public bool InCarCanEditDateTime { get; set; }
    public ReviewPermission InCarReviewPermission { get; set; }

    public bool PwrStartDvrOnIgnition { get; set; }
    public bool PwrStopDvrOnIgnition { get; set; }
    public bool PwrCanStopDvrWhileIgnitionOn { get; set; }
    public bool PwrStopOnIgnitionShutdownTimer { get; set; }

    public int PwrIgnitionShutdownDeviceTimeout { get; set; }
    public int PwrIgnitionShutdownWirelessTimeout { get; set; }

    public bool AutoOnLights { get; set; }
    public int AutoOnLightsDelay { get; set; }
    public bool AutoOnLightsAutoStop { get; set; }

    public bool AutoOnSiren { get; set; }
    public int AutoOnSirenDelay { get; set; }
    public bool AutoOnSirenAutoStop { get; set; }

    public bool AutoOnAux1 { get; set; }
    public int AutoOnAux1Delay { get; set; }
    public bool AutoOnAux1AutoStop { get; set; }

    public bool AutoOnAux2 { get; set; }
    public int AutoOnAux2Delay { get; set; }
    public bool AutoOnAux2AutoStop { get; set; }

    public int AutoDelay { get; set; }
    public bool AutoOnCrash { get; set; }
    public int AutoOnSpeed { get; set; }

    /// <summary>
    /// Passed unchanged into VehicleNetworkSettings, nulls included; unlike the primary upload
    /// server, no fallback is applied to these three.
    /// </summary>
    public string SecondaryUploadServer { get; set; }
    public int? SecondaryUploadServerPort { get; set; }
    public bool? SecondaryUploadServerLte { get; set; }
    /// <summary>
    /// Null or empty makes the vehicle builder use the base class's fixed secondary DNS instead.
    /// </summary>
    public string SecondaryDnsServer { get; set; }

    public bool LocationEnabled { get; set; }

    public bool StreamingEnabled { get; set; }

    public int AutoStopPromptDelay { get; set; }
    public int AutoStopMaxEventTime { get; set; }

    public bool GroupMemberStart { get; set; }

    public bool ParEnabled { get; set; }
    public int ParBeaconTimeoutMs { get; set; }
    public int ParSensitivityRangeRssi { get; set; }

    public IpCamera CameraIp1 { get; set; }
    public IpCamera CameraIp2 { get; set; }

    public bool AiEnabled { get; set; }
    public bool AiAlprEnabled { get; set; }
    public ShowPlateDetections AiShowPlateDetections { get; set; }
    public bool AiBackseatDetectionEnabled { get; set; }
    public bool AiPreventUserOverride { get; set; }

    public bool SCMobileSecurityEnabled { get; set; }
    public string SCUserPassword { get; set; }
    public string SCUserPasswordV2 { get; set; }
}
