/*
 * Exception type carrying only a message, built on ApplicationException.
 */
namespace Minotor.Boundary
{
    public class DeviceSessionException : ApplicationException
    {
        public DeviceSessionException(string message) : base(message)
        {
        }
    }
}
