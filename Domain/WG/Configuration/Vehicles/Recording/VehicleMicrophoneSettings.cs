/*
 * Has no members, so it serializes as an empty element when set.
 */
namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording
{
    public class VehicleMicrophoneSettings
    {
    }
}
