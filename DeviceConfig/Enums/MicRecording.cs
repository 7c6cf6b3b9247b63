using System.Runtime.Serialization;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    /// <summary>
    /// Vehicle microphones use On, EventOnly and Off; the body-worn primary microphone uses Both,
    /// Client and Officer.
    /// </summary>
    public enum MicRecording
    {
        On,
        [EnumMember(Value = "EVENT_ONLY")]
        EventOnly,
        Off,
        Both,
        Client,
        Officer
    }
}
