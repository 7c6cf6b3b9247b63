/*
 * Converts OfficerDetails into OfficerDetailsModel by delegating to the injected AutoMapper
 * mapper, so field rules come from whichever maps it has registered.
 */
using AutoMapper;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;

namespace Minotor.Boundary.WebAPI.Mutators;

public class ConfigurationMessageMutator : BaseMessageMutator, IConfigurationMessageMutator
{
	public ConfigurationMessageMutator(IMapper mapper) : base(mapper)
	{
	}

	public OfficerDetailsModel Convert(OfficerDetails source)
	{
		return Mapper.Map<OfficerDetailsModel>(source);
	}
}
