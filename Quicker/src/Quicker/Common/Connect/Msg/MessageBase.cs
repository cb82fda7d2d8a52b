/*
 * Fields shared by every message: a type code, and a serial that SendMessage stamps on each send.
 */
namespace Quicker.Common.Connect.Msg
{
    public class MessageBase
    {
        public int MessageType { get; set; }
        public int Serial { get; set; }
    }
}
