using System;

namespace Minotor.Boundary.WebAPI.Mutators
{
    /// <summary>
    /// Date and time conversions shared by the message mutators.
    /// </summary>
    public interface IMessageMutator
    {
        string Convert(DateTime source);

        DateTime ConvertToDateTime(string source);
    }
}
