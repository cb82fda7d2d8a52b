/*
 * Message whose constructor sets its type to MSG_SET_ACTIVE (102), carrying only the IsActive
 * flag.
 */
namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;

    public class SetActiveMessage : MessageBase
    {
        public bool IsActive { get; set; }

        public SetActiveMessage()
        {
            MessageType = MessageTypes.MSG_SET_ACTIVE;
        }
    }
}
