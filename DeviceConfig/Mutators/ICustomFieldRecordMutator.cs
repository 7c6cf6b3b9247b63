/*
 * Contract for turning a stored custom field record into an event tag.
 */
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public interface ICustomFieldRecordMutator
    {
        EventTag Convert(CustomFieldRecord source);
    }
}
