/*
 * Exception type carrying only a message, built on ApplicationException.
 */
namespace Minotor.Boundary
{
    public class DataException : ApplicationException
    {
        public DataException(string message) : base(message)
        {
        }
    }
}
