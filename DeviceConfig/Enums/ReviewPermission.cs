/*
 * Review permission choices; only SinceLogin carries an explicit EnumMember name.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    public enum ReviewPermission
    {
        All,
        None,
        [EnumMember(Value = "SINCE_LOGIN")]
        SinceLogin
    }
}
