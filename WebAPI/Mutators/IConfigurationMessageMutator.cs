/*
 * Maps domain officer details to the officer details API model.
 */
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;

namespace Minotor.Boundary.WebAPI.Mutators;

public interface IConfigurationMessageMutator
{
	OfficerDetailsModel Convert(OfficerDetails source);
}
