/*
 * General error codes; Undefined is the sole value and the default.
 */
namespace Minotor.Boundary.WebAPI.Models;

public enum GeneralErrorCode
{
    Undefined
}
