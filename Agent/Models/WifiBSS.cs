/*
 * Groups the details of one observed Wi-Fi basic service set into public mutable fields; as a
 * record, equality compares every field.
 */
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Agent.Models {
    public record WifiBSS {
        public string InterfaceMac;
        public WifiSSID Ssid;
        public string Bssid;
        public DataEvent Event;
        public WifiMode Mode;
        public WifiSecurity Security;
        public int Frequency;
        public int Signal_mbm;
    };
}
