using System.Threading.Tasks;

namespace Minotor.Boundary.Validation
{
    /// <summary>
    /// Throws <see cref="ValidationException"/> when the model is invalid.
    /// </summary>
    public interface IValidator<in T>
    {
        Task ValidateAsync(T model);
    }
}
