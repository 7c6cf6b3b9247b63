/*
 * Wi-Fi security modes as short values, zero meaning unknown.
 */
namespace Minotor.Boundary.Data.Models;

public enum WifiSecurity : short
{
    unknown = 0,
    unsupported = 1,
    wpa2_psk = 2,
    wpa_psk = 3,
    wep = 4,
    open = 5,
    wpa2_peap_mschapv2 = 6
}
