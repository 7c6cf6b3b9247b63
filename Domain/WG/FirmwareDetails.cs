/*
 * Describes a firmware image by Guid and device type, with version, location and a latest flag
 * filled in as they become known.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class FirmwareDetails
    {
        public FirmwareDetails(Guid id, DeviceType deviceType)
        {
            Id = id;
            DeviceType = deviceType;
        }

        /// <summary>
        /// DeviceType becomes DeviceType.Unknown when only the id is given.
        /// </summary>
        public FirmwareDetails(Guid id) : this(id, DeviceType.Unknown)
        {
        }

        public FirmwareDetails(Guid id, DeviceType type, string imageVersion)
        {
            Id = id;
            DeviceType = type;
            // Only this constructor sets Version; the other two leave it null until it is
            // assigned, and Latest starts false.
            Version = imageVersion;
        }

        public Guid Id { get; }

        public DeviceType DeviceType { get; }

        public string? Version { get; set; }
        public string? Uri { get; set; }

        public bool Latest { get; set; }
    }
}
