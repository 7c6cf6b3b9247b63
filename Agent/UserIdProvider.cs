/*
 * Looks up the username for a user or group UUID through a repository created once in the
 * constructor, returning null when the lookup yields no record.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;

namespace Minotor.Boundary.Agent
{
    public class UserIdProvider : IUserIdProvider
    {
        private readonly IEntityRepository<UserOrGroupRecord> _userRepository;

        public UserIdProvider(EntityRepositoryFactory entityRepositoryFactory)
        {
            _userRepository = entityRepositoryFactory.Create<UserOrGroupRecord>();
        }

        public async Task<string> GetUsernameFromUuid(Guid uuid)
        {
            return (await _userRepository.FindAsync(u => u.Uuid == uuid))?.Username;
        }
    }
}
