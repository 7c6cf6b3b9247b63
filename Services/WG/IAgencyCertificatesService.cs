using Minotor.Boundary.Agent.Models;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Services.WG
{
    /// <summary>
    /// Manages certificates for a specific agency.
    /// </summary>
    public interface IAgencyCertificatesService
    {
        /// <summary>
        /// Retrieves the ECMS public key used for communication with devices.
        /// </summary>
        /// <returns>The ECMS public key.</returns>
        Task<EcmsPublicKeyModel> GetPublicKeyAsync();
    }
}
