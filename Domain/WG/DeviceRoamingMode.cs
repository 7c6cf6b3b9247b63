namespace Minotor.Boundary.Domain.WG
{
    /// <summary>
    /// How this basestation sees a device's assignment (sent as roamingInfo.roamingMode).
    /// </summary>
    public enum DeviceRoamingMode
    {
        Unassigned,
        Compatible,
        Incompatible
    }
}
