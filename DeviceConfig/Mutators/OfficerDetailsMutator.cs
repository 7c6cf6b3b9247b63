/*
 * Builds OfficerDetails for a user or group. AutoMapper fills the base fields and maps the audit
 * device type to a DeviceType. The stored preferences JSON is then searched by device type and
 * sub-type. It can optionally parse the chosen string into body-worn-camera preferences.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public class OfficerDetailsMutator : IOfficerDetailsMutator
    {
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IMapper _mapper;
        private readonly ILogger<OfficerDetailsMutator> _logger;

        public OfficerDetailsMutator(IJsonSerializer jsonSerializer, IMapper mapper, ILogger<OfficerDetailsMutator> logger)
        {
            _mapper = mapper;
            _jsonSerializer = jsonSerializer;
            _logger = logger;
        }

        /// <summary>
        /// Preferences stay as the mapper left them unless both the device type key and the
        /// deviceSubType key exist.
        /// </summary>
        public OfficerDetails Convert(UserOrGroupRecord source, AuditDeviceType auditDeviceType, string deviceSubType = "default", bool parsePreferences = false)
        {
            var rv = _mapper.Map<OfficerDetails>(source);
            var preferences = source.OfficerPreferences?.Data;
            // The lookup below uses this mapped type, so an audit type that maps to Unknown
            // matches only an Unknown key.
            var deviceType = _mapper.Map<DeviceType>(auditDeviceType);

            if (preferences != null)
            {
                // First get the preferences for the device type and then determine the sub-map 
                // is either default, or there is an expicit isInDockStr that overrides the default map.
                IDictionary<DeviceType, IDictionary<string, string>> preferencesMap = _jsonSerializer.Deserialize<IDictionary<DeviceType, IDictionary<string, string>>>(preferences);
                // If the JSON holds v700 with only a "docked" entry and deviceSubType is
                // "default", nothing is copied.
                if (preferencesMap.ContainsKey(deviceType) && preferencesMap[deviceType].ContainsKey(deviceSubType))
                {

                    string preferencesStr = preferencesMap[deviceType][deviceSubType];

                    rv.Preferences = preferencesStr;

                    // The raw string is kept even when parsing is skipped or fails.
                    if (parsePreferences)
                    {
                        try
                        {
                            // Only v300, v700 and svx are parsed; other matched types get a
                            // warning and leave BwcPreferences unset.
                            if (deviceType == DeviceType.v300 || deviceType == DeviceType.v700 || deviceType == DeviceType.svx)
                            {
                                rv.BwcPreferences = _jsonSerializer.Deserialize<OfficerPrefsBwc>(preferencesStr);
                            }
                            else
                            {
                                _logger.LogWarning("Unsupported device type for parsing preferences: {0}", deviceType);
                            }
                        }
                        catch (SerializationException se)
                        {
                            // Only the inner parse is caught, so the method still returns rv with
                            // its raw Preferences string.
                            _logger.LogError(se, "Error parsing preferences for user {0}, device type {1}", source.Username, deviceType);
                        }                        
                    }
                }
            }

            return rv;
        }
    }
}
