/*
 * Reads and writes JSON with Newtonsoft.Json through one shared static settings object, so both
 * directions agree on camelCase names and enum names; parse failures come out as
 * SerializationException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Minotor.Boundary.Serialization
{
    /// <summary>
    /// The wire form: camelCase names, enum names, nulls omitted.
    /// </summary>
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            Converters = { new StringEnumConverter() },
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None
        };

        /// <summary>
        /// Null properties are dropped, so an object with Id 1 and a null Name gives {"id":1}.
        /// </summary>
        public string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);

        public T Deserialize<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            catch (JsonException e)
            {
                // Only JsonException is wrapped; other exceptions, such as ArgumentNullException
                // for null input, pass through.
                throw new SerializationException(e.Message, e);
            }
        }
    }
}
