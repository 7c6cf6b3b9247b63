using System;
using System.Collections.Generic;
using System.IO;

namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// The entities a device is assigned to. <see cref="ToBase64"/> writes the packed form devices
    /// carry (and send back on registration): marker 42, Int16 state, Int16 entity flags, one
    /// 16-byte GUID per set flag in flag order, then the Int64 ticks of the vehicle association
    /// time when known.
    /// </summary>
    public abstract class AssignmentInfoBase
    {
        private const byte Marker = 42;

        protected AssignmentInfoBase(DeviceAssignmentState assignmentState, Guid deviceProfileUuid)
        {
            AssignmentState = assignmentState;
            DeviceProfileUuid = deviceProfileUuid;
        }

        public DeviceAssignmentState AssignmentState { get; }

        public Guid DeviceProfileUuid { get; }

        public Guid? BasestationUuid { get; set; }

        public Guid? AssignedOperatorUuid { get; protected set; }

        public Guid? DefaultOwnerUuid { get; protected set; }

        public Guid? VehicleNetworkProfileUuid { get; protected set; }

        public Guid? WifiProfileUuid { get; protected set; }

        public DateTime? VehicleAssociationChangedTime { get; protected set; }

        /// <summary>
        /// The entities in the order their GUIDs are packed; unset ids stay null.
        /// </summary>
        protected abstract IList<(AssignmentEntityFlags, Guid?)> GetEntityIds();

        public string ToBase64()
        {
            var entityIds = GetEntityIds();
            AssignmentEntityFlags flags = 0;
            foreach (var (flag, id) in entityIds)
            {
                if (id.HasValue)
                    flags |= flag;
            }

            using var stream = new MemoryStream();
            stream.WriteByte(Marker);
            stream.Write(BitConverter.GetBytes((short)AssignmentState));
            stream.Write(BitConverter.GetBytes((short)flags));
            foreach (var (_, id) in entityIds)
            {
                if (id.HasValue)
                    stream.Write(id.Value.ToByteArray());
            }

            if (VehicleAssociationChangedTime.HasValue)
                stream.Write(BitConverter.GetBytes(VehicleAssociationChangedTime.Value.Ticks));

            return Convert.ToBase64String(stream.ToArray());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AssignmentInfoBase)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(AssignmentState, DeviceProfileUuid, BasestationUuid);
        }

        protected bool Equals(AssignmentInfoBase other)
        {
            return AssignmentState == other.AssignmentState &&
                   DeviceProfileUuid.Equals(other.DeviceProfileUuid) &&
                   BasestationUuid.Equals(other.BasestationUuid);
        }
    }
}
