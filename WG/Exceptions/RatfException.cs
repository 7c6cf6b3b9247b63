/*
 * Exception type for RATF failures, carrying only a message.
 */
namespace Minotor.Boundary.WG.Exceptions
{
    public class RatfException : ApplicationException
    {
        public RatfException(string message) : base(message)
        {
        }
    }
}
