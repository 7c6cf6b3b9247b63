/*
 * Turns a CustomFieldRecord into an EventTag by handing it to the injected AutoMapper mapper, so
 * the result depends on the registered maps.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using System;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public class CustomFieldRecordMutator : ICustomFieldRecordMutator
    {
        private readonly IMapper _mapper;

        public CustomFieldRecordMutator(IMapper mapper)
        {
            _mapper = mapper;
        }

        public EventTag Convert(CustomFieldRecord source)
        {
            return _mapper.Map<EventTag>(source);
        }
    }
}
