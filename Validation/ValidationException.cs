/*
 * Carries a set of validation errors; its message joins their messages with "; ".
 */
using System.Collections.Generic;
using System.Linq;

namespace Minotor.Boundary.Validation
{
    public class ValidationException : ApplicationException
    {
        public ValidationException(IEnumerable<ValidationError> errors)
            : base(string.Join("; ", errors.Select(x => x.Message)))
        {
            // Copied to an array, so later reads of Errors don't enumerate the caller's sequence
            // again.
            Errors = errors.ToArray();
        }

        public IEnumerable<ValidationError> Errors { get; }
    }
}
