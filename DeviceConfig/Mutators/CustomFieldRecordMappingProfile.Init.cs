using AutoMapper;
using Minotor.Boundary.Data.Models;
using System.Linq;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public partial class CustomFieldRecordMappingProfile
    {
        /// <summary>
        /// Enumeration fields become option tags, one option per configured value in stored order;
        /// text fields become numeric or alphanumeric tags by their input type.
        /// </summary>
        private void Init()
        {
            CreateMap<CustomFieldRecord, EventTag>()
                .ConvertUsing((src, _) => EventTag.MakeEventTag(
                    src.ListPosition,
                    src.Name,
                    src.DisplayName ?? src.Name,
                    src.IsEventCategory,
                    GetValueType(src),
                    src.Mandatory,
                    src.Timeout ?? 0,
                    GetOptions(src)));
        }

        private static EventTag.ValueType GetValueType(CustomFieldRecord src)
        {
            if (FromDb(src.Type) == CustomFieldValueType.Enumeration)
                return EventTag.ValueType.Option;

            return src.InputType == FieldInputType.Numeric ? EventTag.ValueType.Numeric : EventTag.ValueType.Alphanumeric;
        }

        /// <summary>
        /// An option's label is its first stored label, or its id when it has none.
        /// </summary>
        private EventTagOption[] GetOptions(CustomFieldRecord src)
        {
            if (FromDb(src.Type) != CustomFieldValueType.Enumeration || string.IsNullOrEmpty(src.Config))
                return null;

            var values = _jsonSerializer.Deserialize<CustomFieldConfig>(src.Config)?.Values;
            if (values == null)
                return new EventTagOption[0];

            return values
                .Select((value, index) => new EventTagOption(
                    index,
                    value.Labels?.Values.FirstOrDefault() ?? value.Id,
                    value.Id,
                    value.Critical,
                    value.Id == src.DefaultValueText))
                .ToArray();
        }
    }
}
