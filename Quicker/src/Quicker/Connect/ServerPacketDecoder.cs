/*
 * Splits a received byte stream into frames laid out as ServerPacketEncoder writes them, and
 * raises PacketDecoded synchronously once per complete frame, in arrival order. When nothing is
 * pending and the chunk holds at least a header, DecodeData parses the chunk straight from the
 * caller's array. Otherwise the chunk is appended to _incompletePacketBuffer and parsing runs over
 * that buffer. Both loops call TryDecodeOnePacket until a frame is short, and leftover bytes wait
 * for later chunks or for Reset.
 */
namespace Quicker.Connect
{
    using Quicker.Common.Connect.Protocol;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class ServerPacketDecoder
    {
        /// <summary>
        /// 正好的数据包，即不需要拼接
        /// </summary>
        public EventHandler<PacketEventArgs> PacketDecoded;

        /// <summary>
        /// A frame is never shorter than its 8-byte header, and fewer bytes cannot even yield the
        /// length.
        /// </summary>
        private const int MIN_PACKET_SIZE = 8;

        /// <summary>
        /// 此缓存内容的是上次未解完的数据，为空表时表示内容正常
        /// </summary>
        private NetCoreServer.Buffer _incompletePacketBuffer = new NetCoreServer.Buffer(200);

        public void DecodeData(byte[] buffer, long offset, long size)
        {
            // Once bytes are pending, new data must go behind them to keep stream order. A chunk
            // under 8 bytes is buffered as well.
            if (!_incompletePacketBuffer.IsEmpty || size < MIN_PACKET_SIZE)
            {
                //有未完成的数据，直接插入到数据尾部
                _incompletePacketBuffer.Append(buffer, offset, size);
                TryDecodeIncompleteBuffer();
                return;
            }
            
            TryDecodeNewData(buffer, offset, size);
        }

        private void TryDecodeNewData(byte[] buffer, long offset, long size)
        {
            // Each successful call returns the position just past the frame it raised, so the loop
            // walks the chunk frame by frame.
            var remainInfo = TryDecodeOnePacket(buffer, offset, size);
            while (remainInfo.isFinished)
            {
                remainInfo = TryDecodeOnePacket(buffer, remainInfo.offset, remainInfo.size);
            }

            // For example, 20 bytes holding one 13-byte frame leave offset 13 and size 7. These
            // are copied into the buffer because the caller's array is not kept.
            if (remainInfo.size > 0)
            {
                _incompletePacketBuffer.Append(buffer, remainInfo.offset, remainInfo.size);
                TryDecodeIncompleteBuffer();
            }
        }

        /// <summary>
        /// Returns true with the position after one decoded frame, or false with offset and size
        /// unchanged when less than a full frame remains. A bad marker or a negative length throws
        /// InvalidDataException out through DecodeData.
        /// </summary>
        private (bool isFinished, long offset, long size) TryDecodeOnePacket(byte[] buffer, long offset, long size)
        {
            if (size < MIN_PACKET_SIZE)
            {
                return (false, offset, size);
            }
            long headPos = offset;
            long dataEnd = offset;
            long dataSize = size;
            if (buffer[headPos] != 0xEF || buffer[headPos + 1] != 0xEF)
            {
                throw new InvalidDataException("包头不正确！");
            }
            byte version = buffer[headPos + 2];
            byte opcode = buffer[headPos + 3];
            // A length whose top byte is 0x80 or higher reads as negative and is rejected below.
            int dataLen = GetIntFromByte(buffer, (int)headPos + 4);
            if (dataLen < 0)
            {
                throw new InvalidDataException("包长度不正确！");
            }
            // The long cast keeps a length near int.MaxValue from overflowing when the header size
            // is added.
            if ((long)dataLen + 8 <= size)
            {
                //最后一包
                //构造数据内容
                byte[] data = new byte[dataLen];
                Array.Copy(buffer, headPos + 8, data, 0, dataLen);
                //触发事件
                OnPacketDecoded(new ServerPacket(version, (Opcode)opcode, data));
                dataEnd = offset + 8 + dataLen;
                dataSize -= (8 + dataLen);
                return (true, dataEnd, dataSize);
            }
            else
            {
                return (false, dataEnd, dataSize);
            }
        }

        private void OnPacketDecoded(ServerPacket packet)
        {
            PacketDecoded?.Invoke(this, new PacketEventArgs(packet));
        }

        private void TryDecodeIncompleteBuffer()
        {
            if (_incompletePacketBuffer.Size < MIN_PACKET_SIZE)
            {
                return;
            }
            // Frames always start at index 0 here because consumed bytes are removed after each
            // pass.
            var remainInfo = TryDecodeOnePacket(_incompletePacketBuffer.Data, 0, _incompletePacketBuffer.Size);
            while (remainInfo.isFinished)
            {
                remainInfo = TryDecodeOnePacket(_incompletePacketBuffer.Data, remainInfo.offset, remainInfo.size);
            }
            //外面记录头一次读取的内容大小
            if (remainInfo.offset > 0)
            {
                // Only the consumed prefix is dropped, so a partial frame moves to the front. If
                // nothing was consumed, the buffer stays as it is.
                if(remainInfo.size > 0)
                {
                    _incompletePacketBuffer.Remove(0, remainInfo.offset);
                }
                else
                {
                    _incompletePacketBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// Called on connect and on disconnect so that stale bytes are not joined to a new stream.
        /// </summary>
        public void Reset()
        {
            _incompletePacketBuffer.Clear();
        }

        public long IncompleteDataLength
        {
            get
            {
                return _incompletePacketBuffer.Size;
            }
        }


        /// <summary>
        /// Reads four bytes big-endian, so 00 00 01 00 gives 256.
        /// </summary>
        public static int GetIntFromByte(byte[] data, int startPos)
        {
            return (data[startPos] << 24) | (data[startPos + 1] << 16) | (data[startPos + 2] << 8) | data[startPos + 3];
        }

    }
    public class PacketEventArgs : EventArgs
    {
        public ServerPacket Packet { get; set; }
        public PacketEventArgs(ServerPacket packet)
        {
            Packet = packet;
        }
    }
}
