/*
 * Maps an ErrorType to a value of T; T is covariant.
 */
namespace Minotor.Boundary.Services;

public interface IErrorTypeMapper<out T>
{
    T Map(ErrorType errorType);
}
