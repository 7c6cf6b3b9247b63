/*
 * Server reply that accepts this service, with a nullable success flag and the settings the worker
 * runs with. Success stays null when the frame omits it, so null must be told apart from false.
 * The configuration holds database settings both separately and as connection strings, and it
 * carries passwords.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class AcceptMessage : GridMessageBase
    {
        public bool? Success { get; set; }

        public WorkerConfig Config { get; set; }

        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_ACCEPT;

        public class WorkerConfig
        {
            public string AuthHeader { get; set; }

            public string CoreGridWebUri { get; set; }

            public string LoopbackGridWebUri { get; set; }

            public DatabaseType DbType { get; set; }

            public string DbHost { get; set; }

            /// <summary>
            /// The port arrives as a string, so it must be parsed before it can go to a numeric
            /// setter such as UsePort.
            /// </summary>
            public string DbPort { get; set; }

            public string DbPassword { get; set; }

            public string JdbcConnectionString { get; set; }

            public string AdoConnectionString { get; set; }

            public EnabledDeviceOperationsConfig EnabledDeviceOperations { get; set; }

            public string VehicleAdminPasswordMD5Hash { get; set; }

            public string ParGroupKey { get; set; }

            public Domain.RfidReaderConfig RfidConfig { get; set; }
        }

        public class EnabledDeviceOperationsConfig
        {
            public bool ConfigurationUpdate { get; set; }

            public bool FirmwareUpgrade { get; set; }
        }
    }
}
