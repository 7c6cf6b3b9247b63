namespace Minotor.Boundary.Services;

/// <summary>
/// The names travel in BOUNDARY_ERROR; ErrorTypeToExitCodeMapper gives each its exit code.
/// </summary>
public enum ErrorType
{
    StartupError,
    GridError,
    AgentError,
    DatabaseError
}
