/*
 * Message with no payload, whose constructor sets its type to MSG_REQUEST_SYNC (103).
 */
namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;

    public class RequestSyncMessage : MessageBase
    {
        public RequestSyncMessage()
        {
            MessageType = MessageTypes.MSG_REQUEST_SYNC;
        }
    }
}
