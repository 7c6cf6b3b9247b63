/*
 * Device image kinds as short values, each named kind paired through EnumMember with a lowercase
 * snake_case string, for use wherever the enum is written or read by name.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.Data.Models;

public enum DeviceImageType : short
{
    [EnumMember(Value = "pss_legacy")]
    PssLegacy = 0,
    [EnumMember(Value = "pss")]
    Pss = 1,
    [EnumMember(Value = "pss_ptest")]
    PssPtest = 2,
    [EnumMember(Value = "dock_controller")]
    DockController = 3,
    [EnumMember(Value = "edge_controller")]
    EdgeController = 4,
    [EnumMember(Value = "pss3")]
    Pss3 = 5,
    [EnumMember(Value = "apk")]
    Apk = 6,
    [EnumMember(Value = "pss4")]
    Pss4 = 7,
    [EnumMember(Value = "m500")]
    M500 = 8,
    [EnumMember(Value = "v700")]
    V700 = 9,
    [EnumMember(Value = "lte")]
    LTE = 10,
    [EnumMember(Value = "pss4_v500")]
    Pss4V500 = 11,
    [EnumMember(Value = "smart_dock")]
    SmartDock = 12,
    [EnumMember(Value = "pss4_v200")]
    Pss4V200 = 13,
    [EnumMember(Value = "m500e")]
    M500E = 14,
    [EnumMember(Value = "svx")]
    Svx = 15,
    /// <summary>
    /// Unknown alone has no EnumMember value and takes 16, the last number, rather than zero as in
    /// the other enums here.
    /// </summary>
    Unknown = 16
}
