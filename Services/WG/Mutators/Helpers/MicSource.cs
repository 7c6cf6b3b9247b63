/*
 * Pairs a microphone with its name and default custom name.
 */
using Minotor.Boundary.DeviceConfig.Vehicles;

namespace Minotor.Boundary.Services.WG.Mutators.Helpers;

internal record MicSource(string Name, Mic Mic, string DefaultCustomName);
