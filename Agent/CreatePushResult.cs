/*
 * The three outcomes CreateMultifilePushAsync can report: New, Existing or Done.
 */
namespace Minotor.Boundary.Agent;

public enum CreatePushResult
{
    New,
    Existing,
    Done
}
