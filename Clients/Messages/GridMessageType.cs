namespace Minotor.Boundary.Clients.Messages
{
    /// <summary>
    /// The member names are the type names written in the frames.
    /// </summary>
    public enum GridMessageType
    {
        BOUNDARY_HELLO,
        BOUNDARY_ACCEPT,
        BOUNDARY_READY,
        BOUNDARY_REGISTER_DEVICE,
        BOUNDARY_UNREGISTER_DEVICE,
        BOUNDARY_LOOKUP_DEVICE,
        BOUNDARY_DEVICE_STATUS,
        BOUNDARY_ERROR,
        MKEEP_ALIVE
    }
}
