/*
 * Location of a device at a transfer station, given by room, station, slot number and type.
 */
using System;

namespace Minotor.Boundary.Agent.Models
{
public class TransferStationLocationModel
{
    public string Room { get; set; }
    public string Station { get; set; }
    public int Slot { get; set; }
    public string Type { get; set; }
}
}
