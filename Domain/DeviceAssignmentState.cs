namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// Stored as smallint in device.assignment_state and carried in the packed assignment info.
    /// </summary>
    public enum DeviceAssignmentState : short
    {
        Unassigned = 0,
        Assigned = 1
    }
}
