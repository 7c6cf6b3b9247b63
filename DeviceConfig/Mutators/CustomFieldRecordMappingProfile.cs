/*
 * Holds AutoMapper profile setup for custom field records, with the JSON serializer stored before
 * Init runs, plus a converter from stored integer ordinals to CustomFieldValueType.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;
using System;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public partial class CustomFieldRecordMappingProfile : Profile
    {
        private readonly IJsonSerializer _jsonSerializer;

        public CustomFieldRecordMappingProfile(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;

            // Runs last in the constructor, so _jsonSerializer is already assigned for anything
            // Init does.
            Init();
        }

        /// <summary>
        /// Only ordinals 0 and 4 are accepted; any other value, such as 2, throws
        /// ArgumentOutOfRangeException carrying that value.
        /// </summary>
        private static CustomFieldValueType FromDb(int dbValue)
        {
            return dbValue switch
            {
                0 => CustomFieldValueType.Text,
                4 => CustomFieldValueType.Enumeration,
                _ => throw new ArgumentOutOfRangeException(nameof(dbValue), dbValue, $"Unsupported custom field type for ordinal {dbValue}"),
            };
        }
    }
}
