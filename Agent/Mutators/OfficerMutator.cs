/*
 * Converts user-or-group records into Officer data models. It delegates to the injected AutoMapper
 * mapper and keeps no other state.
 */
using AutoMapper;

using Minotor.Boundary.Data.Models;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.Agent.Mutators
{
    public class OfficerMutator : IOfficerMutator
    {
        private readonly IMapper _mapper;

        public OfficerMutator(IMapper mapper) => _mapper = mapper;

        public Officer Convert(UserOrGroupRecord source) => _mapper.Map<Officer>(source);
    }
}
