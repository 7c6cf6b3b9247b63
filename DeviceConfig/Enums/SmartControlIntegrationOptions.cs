/*
 * Smart control integration choices; only AccessBoundNfc carries an explicit EnumMember name.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    public enum SmartControlIntegrationOptions
    {
        None,
        [EnumMember(Value = "ACCESS_BOUND_NFC")]
        AccessBoundNfc,
        MDC
    }
}
