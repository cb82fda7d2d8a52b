namespace Quicker.Common.Connect.Protocol
{
    /// <summary>
    /// The fourth byte of a packet header: what the packet carries.
    /// </summary>
    public enum Opcode : byte
    {
        /// <summary>
        /// A JSON message (ServerPacketEncoder.Encode).
        /// </summary>
        ShortData = 0x01,
        /// <summary>
        /// Keep-alive request and its answer; header only.
        /// </summary>
        Ping = 0x02,
        Pong = 0x03,
    }
}
