/*
 * Models a device's location and connection state as a record of nullable public fields, which
 * Newtonsoft.Json maps by their own names except for one renamed key.
 */
using Newtonsoft.Json;

#nullable enable

namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentDeviceLocationModel
    {
        public bool? Docked;

        public int? DockingCount;

        public DockControllerLocationModel? DockController;

        public TransferStationLocationModel? TransferStation;

        public UsbBaseLocationModel? UsbBase;

        public UsbLocationModel? Usb;

        public string? TunnelSessionId;

        /// <summary>
        /// The JSON key keeps the _bps suffix that the field name drops.
        /// </summary>
        [JsonProperty("maxUploadSpeed_bps")]
        public long? MaxUploadSpeedBps;

        public WifiLocationModel? Wifi;

        public LteLocationModel? Lte;
        public bool? UploadEnabled;
    }

    public record DockControllerLocationModel(string Did, string Serial, string ShortId);

    /// <summary>
    /// With no members, any two instances compare equal.
    /// </summary>
    public record UsbLocationModel();

    /// <summary>
    /// Record equality compares ScannedBss by array reference, not element by element.
    /// </summary>
    public record WifiLocationModel(WifiSSID? ConnectedSsid, long? ConnectedTime, WifiBSS[]? ScannedBss, long? ScanCompletionTime);

    public record LteLocationModel(int? CellularStrengthPercentage);
}
