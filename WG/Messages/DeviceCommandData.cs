/*
 * Base for device command payloads; every subclass fixes Type through this constructor.
 */
using System;

namespace Minotor.Boundary.WG.Messages
{
    public class DeviceCommandData
    {
        public DeviceCommandData(DeviceCommandType type)
        {
            Type = type;
        }

        public DeviceCommandType Type { get; }
    }
}
