/*
 * Returns a device's PAR identity token, creating one when none exists.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Services;

public interface IIdentityTokenService
{
    Task<string> GetOrCreateParIdentityTokenAsync(DeviceRecord device);
}
