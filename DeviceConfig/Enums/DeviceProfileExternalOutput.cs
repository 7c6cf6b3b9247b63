/*
 * External output modes, each tagged with a Description text that ToCustomString returns.
 */
using System.ComponentModel;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    public enum DeviceProfileExternalOutput
    {
        [Description("Disabled")]
        DISABLED,

        [Description("Event")]
        EVENT,

        [Description("SystemReady")]
        SYSTEM_READY
    }
}
