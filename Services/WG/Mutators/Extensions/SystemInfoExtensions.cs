/*
 * Fills the shared system info section of a device configuration from a vehicle profile: shutdown
 * timeouts, power behavior, speed unit, temperature unit and GPS flags. UpdateCommonSystemInfo
 * runs the private helpers in a fixed order, and each helper replaces its section with a new
 * object. An unknown unit throws after the earlier sections were already written, which leaves
 * systemInfo partly updated.
 */
using System;
using Minotor.Boundary.DeviceConfig.Vehicles;
using Minotor.Boundary.Domain.WG.Configuration;

namespace Minotor.Boundary.Services.WG.Mutators.Extensions;

public static class SystemInfoExtensions
{
    public static void UpdateCommonSystemInfo(this SystemInfo systemInfo, VehicleDeviceProfileBase vehicle)
    {
        UpdateSystemInfoShutdownTimeouts(systemInfo, vehicle);
        UpdateSystemInfoPowerBehavior(systemInfo, vehicle);
        UpdateSystemInfoSpeedUnit(systemInfo, vehicle);
        UpdateSystemInfoTemperatureSettings(systemInfo, vehicle);
        systemInfo.Gps.IncludeSpeedInMetadata = vehicle.GpsIncludeVehicleSpeedInMetadataFile;
        // ForceOff is reset to false on every call whatever the profile holds; Gps must already
        // exist, since it is dereferenced here and not created.
        systemInfo.Gps.ForceOff = false;
    }

    private static void UpdateSystemInfoTemperatureSettings(SystemInfo systemInfo, VehicleDeviceProfileBase vehicle)
    {
        // A null unit becomes the enum's default value. Only Celsius and Fahrenheit map to
        // strings, and anything else throws.
        systemInfo.TemperatureSettings = new TemperatureSettings
        {
            TemperatureUnits = vehicle.TemperatureUnit.GetValueOrDefault() switch
            {
                DeviceConfig.DeviceProfileWGConfig.TemperatureUnitTypes.Celsius => "Celsius",
                DeviceConfig.DeviceProfileWGConfig.TemperatureUnitTypes.Fahrenheit => "Fahrenheit",
                _ => throw new ArgumentOutOfRangeException($"Invalid temperature unit: {vehicle.TemperatureUnit}")
            }
        };
    }

    private static void UpdateSystemInfoSpeedUnit(SystemInfo systemInfo, VehicleDeviceProfileBase vehicle)
    {
        // Metric maps to Kph and Imperial to Mph; other values throw, including a null whose
        // default value matches neither.
        systemInfo.SpeedUnit = vehicle.DistanceUnit.GetValueOrDefault() switch
        {
            DeviceConfig.DeviceProfileWGConfig.DistanceUnitTypes.Metric => "Kph",
            DeviceConfig.DeviceProfileWGConfig.DistanceUnitTypes.Imperial => "Mph",
            _ => throw new ArgumentOutOfRangeException($"Invalid distance unit: {vehicle.DistanceUnit}")
        };
    }

    private static void UpdateSystemInfoPowerBehavior(SystemInfo systemInfo, VehicleDeviceProfileBase vehicle)
    {
        systemInfo.PowerBehavior = new PowerBehavior
        {
            AutoOn = vehicle.PwrStartDvrOnIgnition,
            AutoOff = vehicle.PwrStopDvrOnIgnition,
            AllowSystemPowerOffWhenVehicleOn = vehicle.PwrCanStopDvrWhileIgnitionOn
        };
    }

    private static void UpdateSystemInfoShutdownTimeouts(SystemInfo systemInfo, VehicleDeviceProfileBase vehicle)
    {
        // Timeouts are stored as strings with a unit suffix, so a wireless timeout of 30 becomes
        // "30s". Battery charge time is fixed at five hours.
        systemInfo.ShutdownTimeouts = new ShutdownTimeouts
        {
            MaxBatteryChargeTime = "5h",
            WirelessBeforeShutdown =
                (vehicle.PwrIgnitionShutdownWirelessTimeout + "s"),
            PendingShutdown = new PendingShutdown
            {
                AutoStopRecording = vehicle.PwrStopOnIgnitionShutdownTimer,
                Value = vehicle.PwrIgnitionShutdownDeviceTimeout + "s"
            }
        };
    }
}
