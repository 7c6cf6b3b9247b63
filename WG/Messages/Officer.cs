/*
 * Immutable officer identity; every field is positional, but only Badge has a default, which is
 * null.
 */
using System;

namespace Minotor.Boundary.WG.Messages
{
    public record Officer(Guid Id, string? FirstName, string? LastName, string? FriendlyName, string? Badge = null);
}
