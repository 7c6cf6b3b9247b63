/*
 * Describes a failure for an agent command: an optional Code value, a string key and string
 * arguments.
 */
namespace Minotor.Boundary.Agent.Contracts;

public record ErrorModel
{
    public Code? ErrorCode;

    public string ErrorKey;

    public string[] ErrorArgs;
}

public enum Code
{
    FEED_EXPIRED,

    SUBSCRIPTION_EXPIRED,

    ALREADY_LOCKED,

    OPTIMISTIC_LOCK_VIOLATION,

    MUTUAL_AUTH_FAILED,

    DEVICE_CONFIG_FAILED,

    FACTORY_RESET_FAILED,

    TUNNELLED_AGENT_FAILED,

    FIRMWARE_UPGRADE_FAILED,

    FILE_SIGNING_FAILED,

    GENERATE_CERTIFICATE_FAILED,

    RATF_CREATE_FAILED
}
