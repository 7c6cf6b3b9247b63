/*
 * Picks a host name or address by which this machine can be reached, falling back step by step.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Minotor.Boundary.Utils
{
    public static class InetUtils
    {
        /// <summary>
        /// The preferred host when given; otherwise the machine's host name, or failing that its
        /// first non-loopback IPv4 (then IPv6) address.
        /// </summary>
        public static string GuessPublicHost(string preferred)
        {
            if (!string.IsNullOrWhiteSpace(preferred))
                return preferred;

            // A SocketException from the host-name lookup falls through to the interface scan.
            try
            {
                var hostName = Dns.GetHostName();
                // "localhost" is rejected, since it doesn't name the machine to others.
                if (!string.IsNullOrWhiteSpace(hostName) && hostName != "localhost")
                    return hostName;
            }
            catch (SocketException)
            {
            }

            // Only interfaces that are up and not loopback contribute, and loopback addresses on
            // them are dropped too.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Select(x => x.Address)
                .Where(x => !IPAddress.IsLoopback(x))
                .ToList();

            var address = addresses.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork)
                          ?? addresses.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetworkV6);

            return address?.ToString() ?? IPAddress.Loopback.ToString();
        }
    }
}
