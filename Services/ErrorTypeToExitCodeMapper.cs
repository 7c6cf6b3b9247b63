/*
 * Turns error types into process exit codes 2 to 5 for four known types, and 1 for any other.
 */
namespace Minotor.Boundary.Services;

public class ErrorTypeToExitCodeMapper : IErrorTypeMapper<int>
{
    public int Map(ErrorType errorType)
    {
        return errorType switch
        {
            ErrorType.StartupError => 2,
            ErrorType.GridError => 3,
            ErrorType.AgentError => 4,
            ErrorType.DatabaseError => 5,
            _ => 1
        };
    }
}
