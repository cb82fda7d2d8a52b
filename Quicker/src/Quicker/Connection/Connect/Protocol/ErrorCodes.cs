namespace Quicker.Connection.Connect.Protocol
{
    public class ErrorCodes
    {
        /// <summary>
        /// Error code an operation result can carry; any nonzero ErrorCode is treated as failure.
        /// </summary>
        public const int USER_NOT_CONNECTED = 10001;
    }
    /// <summary>
    /// Numeric values written into MessageBase.MessageType; both ends must use the same numbers, so
    /// existing values must not change.
    /// </summary>
    public class MessageTypes
    {
        /// <summary>
        /// Client to Server，注册设备
        /// </summary>
        public const int MSG_REGISTER = 1;
        /// <summary>
        /// C2S，推送数据到服务器
        /// S2C: 转发S推送过来的数据包到所有已经连接的客户端
        /// </summary>
        public const int MSG_PUSH_DATA = 2;
        /// <summary>
        /// 推送要求，客户端发给服务器，服务器转发给指定的客户端，请求点击对方的剪贴板或者对方执行某个操作——这是剪贴板同步功能好或者远程控制需要用到的命令
        /// </summary>
        public const int MSG_PUSH_REQUEST = 3;
        /// <summary>
        /// C2S: 对推送数据的响应，服务器转发给推送的发送方
        /// </summary>
        public const int MSG_PUSH_DATA_RESPONSE = 4;
        /// <summary>
        /// Server to Client，操作结果返回
        /// </summary>
        public const int MSG_OPERATION_RESULT = 1001;
        /// <summary>
        /// S2C: 询问对方是否活动，-- 手机端闲置不用发的节省电量
        /// </summary>
        public const int MSG_REQUEST_ACTIVE = 101;
        /// <summary>
        /// C2S: 我是否活动
        /// S2C: 服务器把双方都活动的时候，发一个活动响应
        /// </summary>
        public const int MSG_SET_ACTIVE = 102;
        /// <summary>
        /// client to server 要求发起一次同步
        /// </summary>
        public const int MSG_REQUEST_SYNC = 103;
        /// <summary>
        /// S2C: 用户各设备的状态（哪个设备是活动的）
        /// </summary>
        public const int MSG_UPDATE_DEVICES = 104;
    }
    /// <summary>
    /// String values for the Operation field of pushed messages; the peer matches on these exact
    /// strings.
    /// </summary>
    public class PushOperationTypes
    {
        /// <summary>
        /// 复制到剪贴板
        /// </summary>
        public const string COPY_CLIPBOARD = "COPY";
        /// <summary>
        /// 粘贴
        /// </summary>
        public const string PASTE = "PASTE";
        /// <summary>
        /// 开始同步
        /// </summary>
        public const string DO_SYNC = "START_SYNC";
        /// <summary>
        /// 执行功能
        /// </summary>
        public const string RUN_ACTION = "ACTION";

    }
}
