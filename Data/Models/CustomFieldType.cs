/*
 * Custom field kinds, backed by short; UserDefined carries the EnumMember name USER_DEFINED.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.Data.Models;

public enum CustomFieldType : short
{
    [EnumMember(Value = "USER_DEFINED")]
    UserDefined = 0
}
