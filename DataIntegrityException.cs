/*
 * Exception type carrying only a message, built on ApplicationException.
 */
namespace Minotor.Boundary
{
    public class DataIntegrityException : ApplicationException
    {
        public DataIntegrityException(string message) : base(message)
        {
        }
    }
}
