/*
 * Tells whether a custom field holds free text or an enumeration.
 */
namespace Minotor.Boundary.Data.Models;

public enum CustomFieldValueType : short
{
    Text = 0,
    Enumeration = 1
}
