/*
 * Carries one command to an external agent: Type selects the action, alongside string fields and
 * two nested models, any of which may be null.
 */
namespace Minotor.Boundary.Agent.Contracts;

public record ExternalAgentCommandModel
{
    /// <summary>
    /// Nullable here, while the response model's Id is a non-null int.
    /// </summary>
    public int? Id;
    public CommandType Type;
    public string Did;
    public string Uri;
    public string Camera;
    public string Mic;

    public ExternalAgentWebRtcCommandModel WebRtc;

    public ExternalAgentRatfCreateCommandModel RatfCreate;
}

/// <summary>
/// Members number from zero in declaration order, so inserting one shifts later values if they are
/// stored or sent as numbers.
/// </summary>
public enum CommandType
{
    GET_DEVICE_CONFIGURATION,

    UPDATE_DEVICE_CONFIGURATION,

    UPLOAD,

    DELETE_FILE,

    DEVICE_IDLE,

    SAVE_OBJECT,

    ASSIGN,

    UNASSIGN,

    UPDATE_RFID_STATE,

    UPGRADE_FIRMWARE,

    RESTART,

    UPLOAD_LOGS,

    FACTORY_RESET,

    RATE_LIMIT,

    SET_DC_CONFIG,

    WS_STREAM_CONNECT,

    REC_CTL_START,

    REC_CTL_STOP,

    SET_RFID_CONFIG,

    GENERATE_CERTIFICATE,

    GET_FILE_SIGNATURE,

    GET_CERTIFICATES,

    FILE_UPLOAD_COMPLETE,

    SET_FIPS_MODE,

    GET_STATE_CAPTURE,

    SET_DC_BAS_CONFIG,

    DC_DISABLE_BAS,

    SET_DC_SETTINGS,

    WEB_RTC_INITIATE,

    WEB_RTC_SDP_ANSWER,

    WEB_RTC_STOP,

    GET_RATF_INTERVALS,

    RATF_CREATE
}
