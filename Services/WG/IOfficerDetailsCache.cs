/*
 * Cache of user or group records keyed by an assigned operator Guid, with eviction by a single
 * uuid.
 */
using System;
using System.Collections.Generic;

using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Services.WG
{
    public interface IOfficerDetailsCache
    {
        void CacheUsers(Guid assignedOperatorUuid, IList<UserOrGroupRecord> users);
        IList<UserOrGroupRecord> GetUsers(Guid assignedOperatorUuid);
        void InvalidateUser(Guid uuid);
    }
}
