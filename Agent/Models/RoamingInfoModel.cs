/*
 * Holds a device's roaming mode together with optional profile, operator and owner ids and a
 * vehicle config change time kept as a string.
 */
using Minotor.Boundary.Domain.WG;
using System;

namespace Minotor.Boundary.Agent.Models
{
public class RoamingInfoModel
{
    protected RoamingInfoModel()
    {
    }   // Required by AutoMapper
    
    /// <summary>
    /// Only the roaming mode is set here; every id and the change time start as null.
    /// </summary>
    public RoamingInfoModel(DeviceRoamingMode roamingMode)
    {
        RoamingMode = roamingMode;
    }

    public DeviceRoamingMode RoamingMode { get; set; }
    public long? DeviceProfileId { get; set; } 
    public long? AssignedOperatorId { get; set; } 
    public long? WifiProfileId { get; set; } 
    public long? VehicleNetworkProfileId { get; set; } 
    public long? DefaultOwnerId { get; set; }
    public String VehicleConfigChangeTime { get; set; }
}
}
