/*
 * Enumerates audit device model kinds stored as short values; zero means Unknown and one is the
 * catch-all Other.
 */
namespace Minotor.Boundary.Data.Models;

public enum AuditDeviceType : short
{
    Unknown = 0,
    Other = 1,
    Vb100200 = 2,
    Vb300 = 3,
    Vt50 = 4,
    Vt100 = 5,
    Bw500 = 6,
    Bw510 = 7,
    Bw520 = 8,
    Bw5xx = 9,
    Bw600 = 10,
    Bw6xx = 11,
    Vb350 = 12,
    Source = 13,
    Vb400 = 14,
    Vb400n = 15,
    M500 = 16,
    V700 = 17,
    V500 = 18,
    V200 = 19,
    M500E = 20,
    SVX = 21
}
