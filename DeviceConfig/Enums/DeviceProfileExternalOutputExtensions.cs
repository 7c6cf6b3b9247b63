/*
 * Turns an external output value into the text of its Description attribute, falling back to the
 * member name.
 */
using System.ComponentModel;
using System.Reflection;

namespace Minotor.Boundary.DeviceConfig.Enums
{
    public static class DeviceProfileExternalOutputExtensions
    {
        public static string ToCustomString(this DeviceProfileExternalOutput value)
        {
            var fi = value.GetType().GetField(value.ToString());
            var description = fi?.GetCustomAttribute<DescriptionAttribute>();
            // A value outside the declared members finds no field, so its number as text is
            // returned.
            return description?.Description ?? value.ToString();
        }
    }
}
