namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;

    /// <summary>
    /// Server tells the user's devices which one of them is active (answer to a request-active).
    /// </summary>
    public class UpdateDevicesMessage : MessageBase
    {
        /// <summary>
        /// 活动设备名称
        /// </summary>
        public string ActiveDevice { get; set; }

        public UpdateDevicesMessage()
        {
            MessageType = MessageTypes.MSG_UPDATE_DEVICES;
        }
    }
}
