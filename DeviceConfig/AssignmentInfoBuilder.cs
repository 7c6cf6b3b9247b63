/*
 * Chooses which assignment-info shape to build from the device type alone, then fills it from
 * identifiers the caller has already resolved. Build is the only entry point. M500 and M500E go to
 * the vehicle path, which requires an assigned operator and a vehicle network profile. V700 and
 * SVX go to the Bwc path, which accepts both of its optional identifiers as null. Any other type
 * throws ArgumentOutOfRangeException.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using System;

namespace Minotor.Boundary.DeviceConfig
{
	public class AssignmentInfoBuilder : IAssignmentInfoBuilder
	{
		public AssignmentInfoBase Build(AuditDeviceType deviceType,
										 DeviceAssignmentState assignmentState,
										 Guid deviceProfileUuid,
										 DateTime vehicleAssociationChangedTime,
										 Guid? defaultOwnerUuid = null,
										 Guid? assignedOperatorUuid = null,
										 Guid? vehicleNetworkProfileUuid = null,
										 Guid? wifiProfileUuid = null)
		{
			// Only the device type picks the branch, and each branch forwards a subset of the
			// arguments, so the Bwc branch ignores defaultOwnerUuid and vehicleNetworkProfileUuid.
			switch (deviceType)
			{
				case AuditDeviceType.M500:
				case AuditDeviceType.M500E:
					return CreateVehicleAssignmentInfo(assignmentState, deviceProfileUuid, vehicleAssociationChangedTime, defaultOwnerUuid, assignedOperatorUuid, vehicleNetworkProfileUuid);
				case AuditDeviceType.V700:
				case AuditDeviceType.SVX:
					return CreateBwcAssignmentInfo(assignmentState, deviceProfileUuid, vehicleAssociationChangedTime, assignedOperatorUuid, wifiProfileUuid);
				default:
					throw new ArgumentOutOfRangeException(nameof(deviceType), $"Unknown device type: {deviceType}");
			}
		}

		private static AssignmentInfoBase CreateVehicleAssignmentInfo(DeviceAssignmentState assignmentState,
																	   Guid deviceProfileUuid,
																	   DateTime vehicleAssociationChangedTime,
																	   Guid? defaultOwnerUuid,
																	   Guid? assignedOperatorUuid,
																	   Guid? vehicleNetworkProfileUuid)
		{
			// Both checks run before construction, so a vehicle device missing either identifier
			// throws DataIntegrityException instead of returning an object.
			if (!assignedOperatorUuid.HasValue)
				throw new DataIntegrityException("Undefined AssignedOperator UUID");

			if (!vehicleNetworkProfileUuid.HasValue)
				throw new DataIntegrityException("Undefined VehicleNetworkProfile UUID");

			return new VehicleAssignmentInfo(assignmentState,
				deviceProfileUuid,
				vehicleNetworkProfileUuid.Value,
				assignedOperatorUuid.Value,
				vehicleAssociationChangedTime,
				defaultOwnerUuid);
		}

		private static AssignmentInfoBase CreateBwcAssignmentInfo(DeviceAssignmentState assignmentState,
																   Guid deviceProfileUuid,
																   DateTime vehicleAssociationChangedTime,
																   Guid? assignedOperatorUuid,
																   Guid? wifiProfileUuid)
		{
			return new BwcAssignmentInfo(assignmentState,
				deviceProfileUuid,
				vehicleAssociationChangedTime,
				wifiProfileUuid,
				assignedOperatorUuid);
		}
	}
}
