/*
 * Four asset states: Pending, Started, Completed and Failed, numbered 0 to 3.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum AssetStatus
    {
        Pending,
        Started,
        Completed,
        Failed
    }
}
