/*
 * Positional record tying a user id to device type, subtype and data.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentOfficerPreferencesModel(long UserId, string DeviceType, string DeviceSubType, string Data);
}
