namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;
    using System;

    /// <summary>
    /// Clipboard or action data pushed from one device; the constructor sets the type so the
    /// serialized JSON always carries MSG_PUSH_DATA.
    /// </summary>
    public class PushDataMessage : MessageBase
    {
        /// <summary>
        /// 发送队象设备名称（用于点点对）
        /// </summary>
        public string ToDevice { get; set; }
        /// <summary>
        /// 发送时间(UTC时间)
        /// </summary>
        public DateTime SendTime { get; set; }
        /// <summary>
        /// 发送的来源设备
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 发送来源类型，桌面还是手机，web等
        /// </summary>
        public string SourceType { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Set alongside Operation, which may be RUN_ACTION.
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// 文本数据
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 数据，可能会很长
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 是否等待接收方返回结果（PushDataResponse）
        /// </summary>
        public bool WaitResponse { get; set; }

        public PushDataMessage()
        {
            MessageType = MessageTypes.MSG_PUSH_DATA;
        }
    }
}
