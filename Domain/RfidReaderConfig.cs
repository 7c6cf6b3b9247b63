using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// RFID reader settings provided by the Core server; kept as received and serialised back
    /// unchanged into the device configuration.
    /// </summary>
    public class RfidReaderConfig
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
    }
}
