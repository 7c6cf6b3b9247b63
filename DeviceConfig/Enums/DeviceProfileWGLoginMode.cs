/*
 * Login modes for a device profile. LocalGui and TruRadio carry explicit EnumMember names, and the
 * others keep their member names.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    public enum DeviceProfileWGLoginMode
    {
        Off,
        [EnumMember(Value = "LOCAL_GUI")]
        LocalGui,
        Rfid,
        Card,
        USB,
        [EnumMember(Value = "TRU_RADIO")]
        TruRadio,
        BLE
    }
}
