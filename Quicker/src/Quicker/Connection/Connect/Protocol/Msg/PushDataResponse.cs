namespace Quicker.Connection.Connect.Protocol.Msg
{
    using Quicker.Common.Connect.Msg;

    /// <summary>
    /// A device's answer to a pushed message that waits for a response; ReplyTo is the pushed
    /// message's Serial.
    /// </summary>
    public class PushDataResponse : MessageBase
    {
        public int ReplyTo { get; set; }
        public string Data { get; set; }
        public bool IsSuccess { get; set; }
    }
}
