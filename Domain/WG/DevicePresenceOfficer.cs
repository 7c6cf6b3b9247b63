/*
 * Officer linked to a presence and keyed by email; Name stays null and Guid stays Guid.Empty until
 * set.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DevicePresenceOfficer
    {
        public DevicePresenceOfficer(string email)
        {
            Email = email;
        }

        public string Email { get; }
        public string? Name { get; set; }
        public Guid Guid { get; set; }
    }
}
