/*
 * Device kind sent in a register request, BWC or VEHICLE.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public enum BoundaryRegisterDeviceType
    {
        BWC,
        VEHICLE
    }
}
