/*
 * Sends notice of an error of a given ErrorType with details.
 */
using System.Threading.Tasks;

namespace Minotor.Boundary.Services;

public interface IErrorNotifier
{
    Task NotifyAsync(ErrorType errorType, string errorDetails);
}
