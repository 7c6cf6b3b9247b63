/*
 * SVX system info element, extending the shared system info with covert indication, LED, power,
 * covert and battery settings and a working mode string. BatteryPolicy is a plain enum, so its
 * element is always written and is Warn unless set.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxSystemInfo : SystemInfo
{
    [XmlElement]
    public SvxEnableRecordingIndicationInCovertSettings EnableRecordingIndicationInCovert { get; set; }

    [XmlElement]
    public SvxAgencyLedSettings AgencyLedSettings { get; set; }

    [XmlElement]
    public SvxPowerSettings PowerSettings { get; set; }

    [XmlElement]
    public SvxAllowCovert AllowCovert { get; set; }

    [XmlElement]
    public BatteryNotificationPolicy BatteryPolicy { get; set; }

    [XmlElement]
    public string WorkingMode { get; set; }

    /// <summary>
    /// Written by member name.
    /// </summary>
    public enum BatteryNotificationPolicy
    {
        Warn,
        Allow
    }
}
