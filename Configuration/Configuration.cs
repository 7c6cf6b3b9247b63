/*
 * Typed settings tree. Each nested section starts as a new instance, so a section missing from
 * configuration still yields its defaults instead of null.
 */
namespace Minotor.Boundary.Configuration
{
    /// <summary>
    /// Application settings bound from IConfiguration; keys are the property paths, e.g. "EMAPI:Port".
    /// </summary>
    public class Configuration
    {
        public WebApiConfiguration CoreApi { get; set; } = new WebApiConfiguration();

        public EmapiConfiguration EMAPI { get; set; } = new EmapiConfiguration();

        public bool SslRequired { get; set; }

        public CertificateForwardingConfiguration CertificateForwarding { get; set; } = new CertificateForwardingConfiguration();

        /// <summary>
        /// Seconds between WebSocket pings; zero or less disables them.
        /// </summary>
        public int WebsocketKeepAliveTimeout { get; set; }

        public bool JsonLoggingEnabled { get; set; }

        public CoreConfiguration Core { get; set; } = new CoreConfiguration();

        public bool MapV300ToV700 { get; set; }

        public bool IsM500PeerAssistedRecordingV1Selected { get; set; }

        public class WebApiConfiguration
        {
            public string Host { get; set; }

            public int Port { get; set; }
        }

        /// <summary>
        /// Extends the host and port section, so EMAPI also binds Host and Port under its own key.
        /// </summary>
        public class EmapiConfiguration : WebApiConfiguration
        {
            public bool AgencyIdEnforced { get; set; }

            public bool WgAppConnectionsEnabled { get; set; }

            /// <summary>
            /// Each keep-alive timeout is 60 unless set; binding leaves the initial value when the
            /// key is absent.
            /// </summary>
            public int KeepAliveTimeoutVehicle { get; set; } = 60;

            public int KeepAliveTimeoutCheckout { get; set; } = 60;

            public int KeepAliveTimeoutDefault { get; set; } = 60;
        }

        public class CertificateForwardingConfiguration
        {
            public bool CertificateForwardingEnabled { get; set; }

            /// <summary>
            /// Default header name, replaced only when the configuration supplies one.
            /// </summary>
            public string CertificateHeader { get; set; } = "X-ARR-ClientCert";
        }

        public class CoreConfiguration
        {
            public string Host { get; set; }

            public int Port { get; set; }

            /// <summary>
            /// The password is bound as plain text, like every other key.
            /// </summary>
            public string Password { get; set; }

            public bool LocalToVideoManager { get; set; }
        }
    }
}
