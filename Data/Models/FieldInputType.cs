/*
 * Input kind for a field, alphanumeric or numeric, with uppercase EnumMember names.
 */
using System.Runtime.Serialization;

namespace Minotor.Boundary.Data.Models;

public enum FieldInputType : short
{
    [EnumMember(Value = "ALPHANUMERIC")]
    Alphanumeric = 0,
    [EnumMember(Value = "NUMERIC")]
    Numeric = 1
}
