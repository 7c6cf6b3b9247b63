/*
 * Wraps an injected AutoMapper mapper to turn DateTime values into strings and back, with the
 * string format set by the mapper configuration. Derived mutators share the protected Mapper.
 */
using AutoMapper;
using System;
using System.Net.Http;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class BaseMessageMutator : IMessageMutator
    {
        protected readonly IMapper Mapper;

        public BaseMessageMutator(IMapper mapper)
        {
            Mapper = mapper;
        }

        public string Convert(DateTime source)
        {
            return Mapper.Map<string>(source);
        }

        public DateTime ConvertToDateTime(string source)
        {
            return Mapper.Map<DateTime>(source);
        }
    }
}
