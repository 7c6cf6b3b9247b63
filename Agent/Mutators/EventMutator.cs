/*
 * Converts recording events into external agent file models. The conversion is delegated entirely
 * to the injected AutoMapper mapper and its configured mapping.
 */
using AutoMapper;

using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain.WG;


namespace Minotor.Boundary.Agent.Mutators
{
    public class EventMutator : IEventMutator
    {
        private readonly IMapper _mapper;

        public EventMutator(IMapper mapper) => _mapper = mapper;

        public ExternalAgentFileModel Convert(RecordingEvent source) => _mapper.Map<ExternalAgentFileModel>(source);
    }
}
