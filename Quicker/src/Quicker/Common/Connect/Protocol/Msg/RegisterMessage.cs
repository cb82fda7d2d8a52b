/*
 * Message whose constructor fixes its type to MSG_REGISTER (1). It carries a user id, token,
 * machine name and the Pro flag on top of the type and serial from MessageBase.
 */
namespace Quicker.Common.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;
    using Quicker.Connection.Connect.Protocol;

    public class RegisterMessage : MessageBase
    {
        public string UserId { get; set; }
        public string Token { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// 是否Pro用户
        /// </summary>
        public bool IsPro { get; set; }
        public RegisterMessage()
        {
            MessageType = MessageTypes.MSG_REGISTER;
        }
    }
}
