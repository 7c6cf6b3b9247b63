/*
 * Keeps the last known values reported for a device and merges partial updates into them, telling
 * the caller whether anything changed. A null argument to Update means the value was not reported,
 * so a property that has been set can never be cleared back to null through Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minotor.Boundary.Agent.Models;

namespace Minotor.Boundary.Agent
{
	public class AgentDeviceState
	{
		public long? EventsSizeOnDisk { get; set; }
		public int? EventsOnDisk { get; set; }
		public bool? FullyCharged { get; set; }
		public int? BatteryLevel { get; set; }
		public int? CellularSignalStrength { get; set; }
		public DeviceRecordingState? RecordingState { get; set; }
		public DeviceStreamState? StreamState { get; set; }
		public IList<ExternalAgentDeviceCameraModel>? Cameras { get; set; }
		public IList<ExternalAgentDeviceMicrophoneModel>? Mics { get; set; }

		/// <summary>
		/// Returns true if at least one property changed. For example, with BatteryLevel at 80 and
		/// FullyCharged null, Update(batteryLevel: 80, fullyCharged: true) leaves the battery
		/// alone, sets FullyCharged and returns true.
		/// </summary>
		public bool Update(
			long? eventsSizeOnDisk = null,
			int? eventsOnDisk = null,
			bool? fullyCharged = null,
			DeviceRecordingState? recordingState = null,
			DeviceStreamState? streamState = null,
			int? batteryLevel = null,
			int? cellularSignalStrength = null,
			IList<ExternalAgentDeviceCameraModel> ? cameras = null,
			IList<ExternalAgentDeviceMicrophoneModel>? mics = null
		)
		{
			bool updated = false;
			if (eventsSizeOnDisk != null && eventsSizeOnDisk != EventsSizeOnDisk)
			{
				EventsSizeOnDisk = eventsSizeOnDisk;
				updated = true;
			}
			if (eventsOnDisk != null && eventsOnDisk != EventsOnDisk)
			{
				EventsOnDisk = eventsOnDisk;
				updated = true;
			}
			if (fullyCharged != null && fullyCharged != FullyCharged)
			{
				FullyCharged = fullyCharged;
				updated = true;
			}
			if (recordingState != null && recordingState != RecordingState)
			{
				RecordingState = recordingState;
				updated = true;
			}
			if (streamState != null && streamState != StreamState)
			{
				StreamState = streamState;
				updated = true;
			}
			if (batteryLevel != null && batteryLevel != BatteryLevel)
			{
				BatteryLevel = batteryLevel;
				updated = true;
			}
			if (cellularSignalStrength != null && cellularSignalStrength != CellularSignalStrength)
			{
				CellularSignalStrength = cellularSignalStrength;
				updated = true;
			}
			// Lists are compared element by element with the elements' default equality, and the
			// given list reference is stored as is, so later changes to that list show up here.
			if (cameras != null && (Cameras == null || !Cameras.SequenceEqual(cameras)))
            {
	            Cameras = cameras;
	            updated = true;
            }
			if (mics != null && (Mics == null || !Mics.SequenceEqual(mics)))
            {
	            Mics = mics;
	            updated = true;
            }
			return updated;
		}
	}
}
