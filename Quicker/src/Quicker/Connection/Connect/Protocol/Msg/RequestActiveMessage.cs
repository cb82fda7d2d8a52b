/*
 * Message with no payload, whose constructor sets its type to MSG_REQUEST_ACTIVE (101).
 */
namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;

    public class RequestActiveMessage : MessageBase
    {
        public RequestActiveMessage()
        {
            MessageType = MessageTypes.MSG_REQUEST_ACTIVE;
        }
    }
}
