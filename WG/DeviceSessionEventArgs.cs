namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Event argument passed to device session event handlers
    /// </summary>
    public class DeviceSessionEventArgs
    {
        public DeviceSessionEventArgs(DeviceSession deviceSession)
        {
            DeviceSession = deviceSession;
        }

        /// <summary>
        /// Device session
        /// </summary>
        public DeviceSession DeviceSession { get; init; }
    }
}
