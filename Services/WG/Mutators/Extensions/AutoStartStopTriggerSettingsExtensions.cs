/*
 * Copies a vehicle profile's automatic recording start and stop settings onto the device's trigger
 * settings. Each trigger is replaced with a new object rather than edited in place. Lights, siren
 * and both aux inputs share one helper, while the prompt-stop, crash and speed values are set
 * directly. A negative delay or speed means the trigger is off.
 */
using Minotor.Boundary.DeviceConfig.Vehicles;
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using Minotor.Boundary.Services.WG.Mutators.Helpers;

namespace Minotor.Boundary.Services.WG.Mutators.Extensions;

public static class AutoStartStopTriggerSettingsExtensions
{
    public static void UpdateRecordingPropertiesAutoStartStopTriggers(
        this AutoStartStopTriggerSettings recordingPropertiesAutoStartStopTriggers, VehicleDeviceProfileBase vehicle)
    {
        // A negative AutoStopPromptDelay turns the prompt off, while a delay of 0 still counts as
        // on.
        recordingPropertiesAutoStartStopTriggers.PromptStopTime = new AutoStartStopTrigger
        {
            Value = vehicle.AutoStopPromptDelay >= 0,
            Delay = DeviceConfigMappingProfileHelper.FormatDuration(vehicle.AutoStopPromptDelay, "s")
        };
        recordingPropertiesAutoStartStopTriggers.EmergencyLights = VehicleConfigMappingProfileHelper.MakeAutoStartStopTriggerWithAutoStop(
                vehicle.AutoOnLights, vehicle.AutoOnLightsDelay, vehicle.AutoOnLightsAutoStop
        );
        recordingPropertiesAutoStartStopTriggers.Siren = VehicleConfigMappingProfileHelper.MakeAutoStartStopTriggerWithAutoStop(
                vehicle.AutoOnSiren, vehicle.AutoOnSirenDelay, vehicle.AutoOnSirenAutoStop
        );
        recordingPropertiesAutoStartStopTriggers.Aux1Input = VehicleConfigMappingProfileHelper.MakeAutoStartStopTriggerWithAutoStop(
                vehicle.AutoOnAux1, vehicle.AutoOnAux1Delay, vehicle.AutoOnAux1AutoStop
        );
        recordingPropertiesAutoStartStopTriggers.Aux2Input = VehicleConfigMappingProfileHelper.MakeAutoStartStopTriggerWithAutoStop(
                vehicle.AutoOnAux2, vehicle.AutoOnAux2Delay, vehicle.AutoOnAux2AutoStop
        );
        recordingPropertiesAutoStartStopTriggers.Crash = vehicle.AutoOnCrash;
        // Speed triggering is on for any AutoOnSpeed of 0 or more, so -1 disables it; Speed below
        // still receives the raw value, negative included.
        recordingPropertiesAutoStartStopTriggers.ExcessiveSpeed = vehicle.AutoOnSpeed >= 0;
        recordingPropertiesAutoStartStopTriggers.Speed = vehicle.AutoOnSpeed;
    }
}
