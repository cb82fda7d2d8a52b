/*
 * Message whose constructor fixes its type to MSG_PUSH_REQUEST (3). It carries a target email, a
 * validation code, a target device, a send time, a source device, a data type and a data string,
 * plus the inherited type and serial.
 */
namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;
    using System;

    public class PushRequestMessage : MessageBase
    {
        public string ToUserEmail { get; set; }
        public string ValidationCode { get; set; }
        /// <summary>
        /// 发送队象设备名称（用于点点对）
        /// </summary>
        public string ToDevice { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime { get; set; }
        /// <summary>
        /// 发送的来源设备
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 请求数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 数据，就是文件名
        /// </summary>
        public string Data { get; set; }

        public PushRequestMessage()
        {
            MessageType = MessageTypes.MSG_PUSH_REQUEST;
        }
    }
}
