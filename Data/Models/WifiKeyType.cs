/*
 * Wi-Fi key kinds as short values; members keep lowercase names as written.
 */
namespace Minotor.Boundary.Data.Models;

public enum WifiKeyType : short
{
    unknown = 0,
    none = 1,
    unsupported = 2,
    wep_40 = 3,
    wep_104 = 4,
    passphrase = 5
}
