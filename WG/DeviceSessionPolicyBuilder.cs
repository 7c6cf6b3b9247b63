using Minotor.Boundary.Agent;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// A device roaming with an incompatible assignment (it carries assignment info that no ASSIGN
    /// from here has made compatible) keeps its own configuration; every other device may
    /// download the configuration held here
    /// </summary>
    public class DeviceSessionPolicyBuilder : IDeviceSessionPolicyBuilder
    {
        private readonly IDeviceRoamingModeQualifier _deviceRoamingModeQualifier;

        public DeviceSessionPolicyBuilder(IDeviceRoamingModeQualifier deviceRoamingModeQualifier)
        {
            _deviceRoamingModeQualifier = deviceRoamingModeQualifier;
        }

        public DeviceSessionPolicy Build(DeviceSession deviceSession)
        {
            var roamingMode = _deviceRoamingModeQualifier.Qualify(deviceSession.DeviceRegistration);
            return new DeviceSessionPolicy(roamingMode != DeviceRoamingMode.Incompatible);
        }
    }
}
