using System.Collections.Generic;

namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// settings.web_server_config: the addresses the Core server publishes and listens on, each
    /// tagged with its functions ("EMAPI", "DEVICE", ...).
    /// </summary>
    public class WebServerConfig
    {
        public IList<PublicAddress> PublicAddresses { get; set; } = new List<PublicAddress>();

        public IList<ListenAddress> ListenAddresses { get; set; } = new List<ListenAddress>();

        public class PublicAddress
        {
            public string Url { get; set; }

            public ICollection<string> Functions { get; set; } = new List<string>();
        }

        public class ListenAddress
        {
            public int Port { get; set; }

            public ICollection<string> Functions { get; set; } = new List<string>();
        }
    }
}
