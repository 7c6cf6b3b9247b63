using Minotor.Boundary.Data.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Minotor.Boundary.Services.WG;

/// <summary>
/// Held for the life of the process; entries stay until a user in them is invalidated.
/// </summary>
public class OfficerDetailsCache : IOfficerDetailsCache
{
    private readonly ConcurrentDictionary<Guid, IList<UserOrGroupRecord>> _usersByOperator = new();

    public void CacheUsers(Guid assignedOperatorUuid, IList<UserOrGroupRecord> users)
        => _usersByOperator[assignedOperatorUuid] = users;

    public IList<UserOrGroupRecord> GetUsers(Guid assignedOperatorUuid)
        => _usersByOperator.TryGetValue(assignedOperatorUuid, out var users) ? users : null;

    /// <summary>
    /// Drops the entry keyed by the uuid and every entry that lists that user.
    /// </summary>
    public void InvalidateUser(Guid uuid)
    {
        foreach (var entry in _usersByOperator)
        {
            if (entry.Key == uuid || entry.Value.Any(x => x.Uuid == uuid))
            {
                _usersByOperator.TryRemove(entry.Key, out _);
            }
        }
    }
}
