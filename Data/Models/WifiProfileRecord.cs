/*
 * Maps a Wi-Fi profile row through Entity Framework Core column names: name, Guid, setting
 * overrides and streaming or download flags, with Id and Version passed to RecordBase.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record WifiProfileRecord(
    long Id,
    long Version,
    [property: Column("name")] string Name,
    [property: Column("uuid")] Guid Uuid,
    [property: Column("setting_overrides")] string SettingOverrides)
    : RecordBase(Id, Version)
{
    [Column("deletion_time_stamp")]
    public DateTime? DeletionTimestamp { get; set; }

    [Column("global_version")]
    public int? GlobalVersion { get; set; }

    [Column("enable_live_streaming")]
    public bool EnableLiveStreaming { get; set; }

    [Column("enable_wifi_download")]
    public bool EnableWifiDownload { get; set; }

    [Column("streaming_server_enabled")]
    public bool StreamingServerEnabled { get; set; }

    [Column("user_network_position")]
    public int? UserNetworkPosition { get; set; }

    /// <summary>
    /// Networks carries no column mapping; its entries are owned WifiProfileNetworkRecord links,
    /// each with its own idx.
    /// </summary>
    public IList<WifiProfileNetworkRecord>? Networks { get; set; }
}
