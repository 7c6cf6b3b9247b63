/*
 * Converts the EnabledDeviceOperationsConfig from an accept message into a domain
 * EnabledDeviceOperations. Use stores the source, and Build copies its ConfigurationUpdate and
 * FirmwareUpgrade flags. When no source, or a null one, was given, Build returns a
 * default-constructed instance.
 */
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.WebAPI.DeviceOperations
{
    public class EnabledDeviceOperationsBuilder {
        private Clients.Messages.AcceptMessage.EnabledDeviceOperationsConfig _source;

        public EnabledDeviceOperations Build() {
            if (_source == null) {
                return new EnabledDeviceOperations();
            }

            return new EnabledDeviceOperations {
                ConfigurationUpdate = _source.ConfigurationUpdate, 
                FirmwareUpgrade = _source.FirmwareUpgrade
            };
        }
        
        public virtual void Use(Clients.Messages.AcceptMessage.EnabledDeviceOperationsConfig source) {
            _source = source;
        }
    }
}
