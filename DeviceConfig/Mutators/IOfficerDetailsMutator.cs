/*
 * Contract building officer details from a user or group record for a device kind. The sub-type
 * defaults to "default", and parsePreferences defaults to false.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public interface IOfficerDetailsMutator
    {
        OfficerDetails Convert(UserOrGroupRecord source, AuditDeviceType auditDeviceType, string deviceSubType = "default", bool parsePreferences = false);
    }
}
