/*
 * Plate detection display choices, each serialised under an explicit EnumMember name rather than
 * its member name.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    public enum ShowPlateDetections
    {
        [EnumMember(Value = "SHOW_DETECTIONS")]
        ShowDetections,
        [EnumMember(Value = "HIDE_DETECTIONS")]
        HideDetections,
        [EnumMember(Value = "USER_OPTION")]
        UserOption
    }
}
