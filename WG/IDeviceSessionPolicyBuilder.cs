namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Decides what a device session may do from its current state
    /// </summary>
    public interface IDeviceSessionPolicyBuilder
    {
        DeviceSessionPolicy Build(DeviceSession deviceSession);
    }
}
