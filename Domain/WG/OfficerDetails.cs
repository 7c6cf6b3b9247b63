/*
 * Holds an officer's identity and account data plus optional preferences, including a typed tree
 * of device preference sections. The id and names are fixed at construction, while the flags,
 * credentials and preference objects can be set afterwards. Every preference class uses nullable
 * members, so an unset value can be told apart from a default that was set.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class OfficerDetails
    {
        public OfficerDetails(Guid id, string name, string firstName, string lastName)
        {
            Id = id;
            Name = name;
            FirstName = firstName;
            LastName = lastName;
        }

        public Guid Id { get; }

        public string Name { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public bool IsSupervisor { get; set; }
        public string? Password { get; set; }
        public string? BadgeId { get; set; }
        public string? Preferences { get; set; }
        /// <summary>
        /// Typed preferences, kept beside the untyped Preferences string; either one may be null.
        /// </summary>
        public OfficerPrefsBwc? BwcPreferences { get; set; }
    }
}

namespace Minotor.Boundary.Domain.WG
{
    /// <summary>
    /// Groups the preference sections, and each section stays null when it is not supplied.
    /// </summary>
    public class OfficerPrefsBwc
    {
        public BwcPrefsAlertType? AlertType { get; set; }

        public BwcPrefsAudioSettings? AudioSettings { get; set; }

        public BwcPrefsBtSettings? BluetoothInfo { get; set; }

        public BwcPrefsDisplaySettings? DisplaySettings { get; set; }

        public BwcPrefsLedSettings? LedSettings { get; set; }

        public BwcPrefsSensorSettings? Sensors { get; set; }

        public BwcPrefsTurretSettings? TurretSettings { get; set; }
    }

    public class BwcPrefsLedSettings
    {
        public BwcPrefsLevel? LedBrightness { get; set; }
        public BwcPrefsLevel? SensorLedBrightness { get; set; }
        public bool? AutoAdjust { get; set; }
    }

    public class BwcPrefsDisplaySettings
    {
        public BwcPrefsLevel? DisplayBrightness { get; set; }
        public BwcPrefsLevel? SensorLedBrightness { get; set; }
        public bool? AutoAdjust { get; set; }
    }

    public class BwcPrefsAudioSettings
    {
        public BwcPrefsLevel? Beep { get; set; }
    }

    public class BwcPrefsTurretSettings
    {
        public bool? TurretAutoAdjust { get; set; }
        /// <summary>
        /// TurretPosition is a plain nullable int, and no range is enforced here.
        /// </summary>
        public int? TurretPosition { get; set; }
    }

    public class BwcPrefsSensorSettings
    {
        public string? FirearmSensorId { get; set; }
        public string? SecondarySensorId { get; set; }
    }

    public class BwcPrefsBtSettings
    {
        public string? BtMacAddress { get; set; }

        public BwcPrefsBtPairingInfo? PairingInfo { get; set; }
    }

    /// <summary>
    /// Uses six fixed pairing slots instead of a list, and an empty slot is null.
    /// </summary>
    public class BwcPrefsBtPairingInfo
    {
        public BwcPrefsBtDevice? Device1 { get; set; }
        public BwcPrefsBtDevice? Device2 { get; set; }
        public BwcPrefsBtDevice? Device3 { get; set; }
        public BwcPrefsBtDevice? Device4 { get; set; }
        public BwcPrefsBtDevice? Device5 { get; set; }
        public BwcPrefsBtDevice? Device6 { get; set; }
    }

    public class BwcPrefsBtDevice
    {
        public string? BtAddress { get; set; }

        public BwcPrefsBtDeviceType? DeviceType { get; set; }

        public string? IdentityResolvingKey { get; set; }

        /// <summary>
        /// Newtonsoft.Json reads and writes this property as MasterLongTermKey, so renaming the
        /// property leaves the JSON unchanged, but changing the attribute changes the JSON shape.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("MasterLongTermKey")]
        public string? CoreLongTermKey { get; set; }

        /// <summary>
        /// The same mapping applies here: this property is serialized as SlaveLongTermKey.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SlaveLongTermKey")]
        public string? WorkerLongTermKey { get; set; }

        public string? LinkKey { get; set; }
    }
}
