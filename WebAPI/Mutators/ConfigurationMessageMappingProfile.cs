/*
 * Maps OfficerDetails to OfficerDetailsModel: the id becomes a string, a null password or badge id
 * becomes an empty string, and the preferences string is parsed as JSON through the injected
 * serializer. Init registers these rules after the base profile's own setup.
 */
using System;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Mutators;

public class ConfigurationMessageMappingProfile : MessageMappingProfile
{
	private readonly IJsonSerializer _jsonSerializer;
	private readonly ILogger<ConfigurationMessageMappingProfile> _logger;

	public ConfigurationMessageMappingProfile(IJsonSerializer jsonSerializer,
		ILogger<ConfigurationMessageMappingProfile> logger)
	{
		_jsonSerializer = jsonSerializer;
		_logger = logger;
	}

	protected override void Init()
	{
		base.Init();

		CreateMap<OfficerDetails, OfficerDetailsModel>()
			.ForMember(dest => dest.Guid, opt => opt.MapFrom(src => src.Id.ToString()))
			.ForMember(dest => dest.Password, opt => opt.MapFrom(src => src.Password ?? string.Empty))
			.ForMember(dest => dest.BadgeId, opt => opt.MapFrom(src => src.BadgeId ?? string.Empty))
			.ForMember(
				dest => dest.Preferences,
				opt => opt.MapFrom(src =>
					src.Preferences != null
						? ConvertPreferences($"{src.FirstName} {src.LastName}", src.Preferences)
						: CreateEmptyPreferences()
				)
			);
	}

	private object ConvertPreferences(string name, string value)
	{
		try
		{
			return _jsonSerializer.Deserialize<dynamic>(value);
		}
		catch (Exception exception)
		{
			_logger.LogError(exception, $"Unable to parse Officer Preferences of '{name}' as JSON content: {value}");
			// If parsing fails, the raw preferences string is kept as the value, so a malformed
			// record is logged rather than making the whole mapping throw.
			return value;
		}
	}

	private object CreateEmptyPreferences()
	{
		// Null preferences map to an empty JSON object rather than to null.
		return _jsonSerializer.Deserialize<dynamic>("{}");
	}
}
