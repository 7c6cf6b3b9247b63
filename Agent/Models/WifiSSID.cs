/*
 * Wraps raw SSID bytes; record equality compares the array reference, not its contents.
 */
namespace Minotor.Boundary.Agent.Models;

public record WifiSSID(byte[] Ssid) {
};
