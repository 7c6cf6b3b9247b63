/*
 * Battery snapshot in which the power status and percentage may be null.
 */
namespace Minotor.Boundary.Agent.Models;

public record BatteryStatus(ChargerStatus ChargerStatus, PowerStatus? PowerStatus, int? Percentage);
