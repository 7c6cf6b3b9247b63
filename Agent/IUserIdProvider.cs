/*
 * Contract that resolves a username asynchronously from a Guid uuid.
 */
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent;

public interface IUserIdProvider
{
    Task<string> GetUsernameFromUuid(Guid uuid);
}
