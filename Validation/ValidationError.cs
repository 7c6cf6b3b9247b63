/*
 * One validation failure: a message and the name of the property it concerns.
 */
namespace Minotor.Boundary.Validation
{
    public class ValidationError
    {
        public string Message { get; set; }

        public string Target { get; set; }
    }
}
