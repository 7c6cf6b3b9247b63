/*
 * Opening BOUNDARY_HELLO frame describing this host: its version, core count, name, WebSocket
 * address and a nullable local-service flag.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class HelloMessage : GridMessageBase
    {
        public string Version { get; set; }

        public int CoreCount { get; set; }

        public string Hostname { get; set; }

        public string MasterWsAddress { get; set; }

        public bool? LocalService { get; set; }

        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_HELLO;
    }
}
