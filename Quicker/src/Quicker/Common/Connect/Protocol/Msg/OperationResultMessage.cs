/*
 * Result message whose constructor fixes its type to MSG_OPERATION_RESULT (1001). IsSuccess is
 * true only when ErrorCode is zero, so any other code, such as USER_NOT_CONNECTED, counts as
 * failure.
 */
namespace Quicker.Common.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;
    using Quicker.Connection.Connect.Protocol;

    public class OperationResultMessage : MessageBase
    {
        public int OriginSerial { get; set; }
        public int OriginMessageType { get; set; }
        public int ErrorCode { get; set; }
        public string Message { get; set; }

        public OperationResultMessage()
        {
            MessageType = MessageTypes.MSG_OPERATION_RESULT;
        }

        public bool IsSuccess { get { return ErrorCode == 0; } }
    }
}
