/*
 * Has no members, so the OfficerList element carries no content, and any child elements are
 * ignored on read.
 */
namespace Minotor.Boundary.Domain.M500.Configuration;

public class OfficerList
{
}
