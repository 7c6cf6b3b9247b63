/*
 * Registration of a device under a Guid, stamped with the time the object was created.
 */
namespace Minotor.Boundary.Domain.M500;

public class DeviceRegistration
{
    public DeviceRegistration(Guid deviceId, Device device)
    {
        this.Device = device;
        this.DeviceId = deviceId;

        // DateTime.Now gives local time, not UTC, so the stamp depends on the host's time zone.
        this.RegistrationTime = DateTime.Now;
    }

    /// <summary>
    /// Generates a fresh random Guid for DeviceId.
    /// </summary>
    public DeviceRegistration(Device device) : this(Guid.NewGuid(), device)
    {
    }

    public Device Device { get; init; }

    public Guid DeviceId { get; init; }

    public DateTime RegistrationTime { get; set; }
}
