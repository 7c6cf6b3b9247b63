/*
 * Bridges the FluentValidation library to the application's own validation contract, so callers
 * only ever see its exception and error types.
 */
using System.Linq;
using System.Threading.Tasks;

namespace Minotor.Boundary.Validation
{
    /// <summary>
    /// Runs the registered FluentValidation validator and turns its failures into a
    /// <see cref="ValidationException"/>.
    /// </summary>
    public class FluentValidatorAdapter<T> : IValidator<T>
    {
        private readonly FluentValidation.IValidator<T> _inner;

        public FluentValidatorAdapter(FluentValidation.IValidator<T> inner)
        {
            _inner = inner;
        }

        public async Task ValidateAsync(T model)
        {
            var result = await _inner.ValidateAsync(model);
            if (!result.IsValid)
            {
                // Every failure becomes one error, with the property name as its target, and all
                // of them travel in a single exception. A valid model simply completes.
                throw new ValidationException(result.Errors.Select(x => new ValidationError
                {
                    Message = x.ErrorMessage,
                    Target = x.PropertyName
                }));
            }
        }
    }
}
