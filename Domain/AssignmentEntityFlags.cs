/*
 * Bit flags naming the entities that can be assigned, stored as a short. For example, DefaultOwner
 * with WifiProfile gives 2 | 32 = 34.
 */
namespace Minotor.Boundary.Domain
{
    [Flags]
    public enum AssignmentEntityFlags : short
    {
        Basestation = 1,
        DefaultOwner = 2,
        AssignedOperator = 4,
        DeviceProfile = 8,
        VehicleNetworkProfile = 16,
        WifiProfile = 32
    }
}
