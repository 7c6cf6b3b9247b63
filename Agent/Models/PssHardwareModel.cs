/*
 * Records of a device's hardware details as public fields; each SdCardIdModel holds one card's Csd
 * and Cid.
 */
using Newtonsoft.Json;

namespace Minotor.Boundary.Agent.Models
{
public record PssHardwareModel()
{
    public string Did;
    public string Serial;
    public string HardwareRevision;
    public string HardwareIds;
    public string BatteryId;
    public SdCardIdModel[] SdCardIds;
    public string ChassisType;
    public string UiLayout;
    /// <summary>
    /// Newtonsoft.Json reads and writes this field under the exact name maxUploadSpeed_bps; it
    /// stays null when absent.
    /// </summary>
    [JsonProperty("maxUploadSpeed_bps")] public long? MaxUploadSpeed_bps;
    public string ExternalId;
} 
public record SdCardIdModel(string Csd, string Cid);
}
