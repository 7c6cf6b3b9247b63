/*
 * Command envelope sent to a device: a payload plus a status that can only be set at
 * initialization. The non-generic variant builds commands that carry no extra payload from a
 * command type alone.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class DeviceCommandMessage<TData> where TData : DeviceCommandData
    {
        public DeviceCommandMessage(TData data)
        {
            Data = data;
        }

        public TData Data { get; }
        public DeviceCommandStatus Status { get; init; }
    }
    
    public class DeviceCommandMessage : DeviceCommandMessage<DeviceCommandData>
    {
        public DeviceCommandMessage(DeviceCommandData data) : base(data)
        {
        }
        
        public DeviceCommandMessage(DeviceCommandType commandType) : this(new DeviceCommandData(commandType))
        {
        }
    }
}
