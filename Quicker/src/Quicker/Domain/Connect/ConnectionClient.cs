/*
 * Wraps a NetCoreServer SSL client for one server connection and reports its lifecycle to a
 * ConnectionClientMgr. Received bytes go to a ServerPacketDecoder, and each frame it decodes is
 * relayed to the manager. Outgoing messages get the next serial, are serialized to JSON and are
 * framed by ServerPacketEncoder. Every callback and SendMessage first check _disposed, so once
 * disposal starts these methods return without effect.
 */
using log4net;
using Newtonsoft.Json;
using Quicker.Common.Connect;
using Quicker.Common.Connect.Msg;
using Quicker.Common.Connect.Protocol;
using Quicker.Connect;
using System;
using System.Net;

namespace Quicker.Domain.Connect
{
    public class ConnectionClient : NetCoreServer.SslClient, IDisposable
    {
        private readonly ConnectionClientMgr _mgr;
        /// <summary>
        /// Starts at 1 and is never reset, so serials keep rising across reconnects.
        /// </summary>
        private int NextMessageSerial { get; set; } = 1;
        private bool _disposed = false;
        private ServerPacketDecoder _packetDecoder = new ServerPacketDecoder();
        

        public ConnectionClient(ConnectionClientMgr mgr, NetCoreServer.SslContext context, IPAddress address, int port) : base(context, address, port)
        {
            _mgr = mgr;
            // Subscribed once for the client's whole life, because the same decoder is reused
            // across connections.
            _packetDecoder.PacketDecoded += PacketDecoded;
        }

        private void PacketDecoded(object sender, PacketEventArgs e)
        {
            if (_disposed)
            {
                return;
            }
            _mgr.OnClientPacketDecoded(this, e.Packet);
        }

        protected override void OnConnected()
        {
            if (_disposed)
            {
                return;
            }
            // Clears bytes left from an earlier connection before the manager hears of the new
            // one.
            _packetDecoder.Reset();
            _mgr.OnClientConnected(this);
        }

        protected override void OnHandshaked()
        {
            if (_disposed)
            {
                return;
            }
            _mgr.OnHandsaked(this);
        }

        /// <summary>
        /// Send text message
        /// </summary>
        public void SendMessage(MessageBase message)
        {
            if (_disposed)
            {
                return;
            }
            // The serial is stamped here and overwrites any serial the caller set. The first
            // message sent gets 1.
            message.Serial = NextMessageSerial++;
            var sendData = ServerPacketEncoder.Encode(JsonConvert.SerializeObject(message));
            SendAsync(sendData);
        }

        protected override void OnDisconnected()
        {
            if (_disposed)
            {
                return;
            }
            _packetDecoder?.Reset();
            _mgr.OnClientDisconnected(this);
        }

        protected override void OnReceived(byte[] buffer, long offset, long size)
        {
            if (_disposed)
            {
                return;
            }
            // Decoding first means every frame in this chunk reaches the manager before
            // OnClientReceived. That call fires once per chunk even when no frame completed.
            _packetDecoder.DecodeData(buffer, offset, size);
            _mgr.OnClientReceived(this);
        }

        protected override void OnError(System.Net.Sockets.SocketError error)
        {
            if (_disposed)
            {
                return;
            }
            _mgr.OnClientError(this, error);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ConnectionClient()
        {
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            // Set before anything else so that callbacks raised during the disconnect return
            // early.
            _disposed = true;
            if (disposing)
            {
                if (IsConnected)
                {
                    try
                    {
                        // Any exception from the disconnect request is ignored so that disposal
                        // carries on.
                        DisconnectAsync();
                    }
                    catch { }
                }
                base.Dispose(true);
            }

            // Runs on both paths, and on the finalizer path it is the only step after setting the
            // flag.
            _packetDecoder = null;
        }
    }
}
