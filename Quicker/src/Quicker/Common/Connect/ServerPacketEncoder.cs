/*
 * Builds outgoing frames in the layout ServerPacketDecoder reads: two 0xEF marker bytes, version
 * 1, an opcode byte, a 4-byte big-endian payload length, then the payload. Encode wraps UTF-8 text
 * under Opcode.ShortData, while MakeKeepAlivePacket emits the bare 8-byte header with the given
 * opcode and a length of zero.
 */
namespace Quicker.Common.Connect
{
    using Quicker.Common.Connect.Protocol;
    using System;
    using System.Text;

    public class ServerPacketEncoder
    {
        public static byte[] Encode(string stringData)
        {
            var data = Encoding.UTF8.GetBytes(stringData);
            // The payload follows eight header bytes, so "hi" gives a 10-byte frame.
            var pkt = new byte[data.Length + 8];
            pkt[0] = pkt[1] = 0xEF;
            pkt[2] = 0x01; //version.
            pkt[3] = (byte)Opcode.ShortData;
            // The length is written high byte first, so a 300-byte payload gives 00 00 01 2C.
            pkt[4] = (byte)((data.Length & 0xff000000) >> 24);
            pkt[5] = (byte)((data.Length & 0x00ff0000) >> 16);
            pkt[6] = (byte)((data.Length & 0x0000ff00) >> 8);
            pkt[7] = (byte)(data.Length & 0x000000ff);
            Array.Copy(data, 0, pkt, 8, data.Length);
            return pkt;
        }
        public static byte[] MakeKeepAlivePacket(Opcode code)
        {
            var pkt = new byte[8];
            pkt[0] = pkt[1] = 0xEF;
            pkt[2] = 0x01; //version.
            pkt[3] = (byte)code;
            pkt[4] = 0;
            pkt[5] = 0;
            pkt[6] = 0;
            pkt[7] = 0;
            return pkt;
        }
    }
}
