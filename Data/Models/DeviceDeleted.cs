/*
 * Deletion state of a device, stored as short; zero means Visible.
 */
namespace Minotor.Boundary.Data.Models;

public enum DeviceDeleted : short
{
    Visible = 0,
    Forgotten = 1,
    Elsewhere = 2
}
