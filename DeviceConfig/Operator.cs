/*
 * Immutable operator identity; as a record, equality compares both Uuid and Name.
 */
using System;

namespace Minotor.Boundary.DeviceConfig;

public record Operator(Guid Uuid, string Name);
