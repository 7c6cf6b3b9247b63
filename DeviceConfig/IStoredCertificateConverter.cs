/*
 * Contract that renders a stored certificate record as PEM text.
 */
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig
{
    public interface IStoredCertificateConverter
    {
        string ConvertToPem(StoredCertificateRecord src);
    }
}
