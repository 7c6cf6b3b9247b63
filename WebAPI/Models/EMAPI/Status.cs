/*
 * Three outcome values for EMAPI models: Success, Error, Failure.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public enum Status
{
    Success,
    Error,
    Failure
}
