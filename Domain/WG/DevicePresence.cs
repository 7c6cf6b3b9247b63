/*
 * Immutable snapshot of a user's presence on a device at a source time, together with the officer
 * involved.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DevicePresence
    {
        public DevicePresence(DateTime sourceTime, UserPresence userPresence, DevicePresenceOfficer officer)
        {
            SourceTime = sourceTime;
            UserPresence = userPresence;
            Officer = officer;
        }

        public DateTime SourceTime { get; }
        public UserPresence UserPresence { get; }

        public DevicePresenceOfficer Officer { get; }
    }
}
