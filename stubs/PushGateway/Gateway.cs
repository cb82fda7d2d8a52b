// Stand-in for the push gateway that the main app's push client (ConnectionClientMgr) connects
// to, which can't be had here. It listens on 127.0.0.1 only, accepts devices by their cookies
// (token, device, deviceNote, deviceType; one user = one token) and relays JSON messages between
// the devices of a user.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace PushGateway
{
    public class Device
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
        public string Type { get; set; }
        internal DeviceSession Session { get; set; }
    }

    public class Gateway : IDisposable
    {
        // The app's MessageTypes numbers.
        public const int PushData = 2, PushDataResponse = 4, RequestActive = 101, RequestSync = 103, UpdateDevices = 104;

        private readonly ConcurrentDictionary<string, Device> _devices = new ConcurrentDictionary<string, Device>();
        private readonly ConcurrentDictionary<string, string> _activeDevices = new ConcurrentDictionary<string, string>();
        // Serial of a relayed push -> who sent it (null: Push of this process) and its own serial.
        private readonly ConcurrentDictionary<int, (string senderId, int serial, TaskCompletionSource<JObject> reply)> _pending =
            new ConcurrentDictionary<int, (string, int, TaskCompletionSource<JObject>)>();
        private WebSocketServer _server;
        private int _serial;

        public Gateway(int port)
        {
            Port = port;
        }

        public int Port { get; }

        public string Url => "ws://127.0.0.1:" + Port + "/ws";

        public IList<Device> Devices => _devices.Values.ToList();

        public event Action<string> Log;

        public void Start()
        {
            _server = new WebSocketServer(IPAddress.Loopback, Port, false) { ReuseAddress = true };
            _server.Log.Output = (data, file) => { };
            _server.AddWebSocketService<DeviceSession>("/ws", s => s.Gateway = this);
            _server.Start();
        }

        /// <summary>
        /// Stops listening and drops every device (they see the connection close).
        /// </summary>
        public void Stop()
        {
            _server?.Stop();
            _server = null;
            _devices.Clear();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Sends a push (the given fields of a PushDataMessage) to every connected device of that
        /// name. With WaitResponse the task ends with the device's PushDataResponse, else at once
        /// with null.
        /// </summary>
        public Task<JObject> Push(string deviceName, JObject message)
        {
            var targets = _devices.Values.Where(d => string.Equals(d.Name, deviceName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (targets.Count == 0) throw new InvalidOperationException("没有连接的设备：" + deviceName);
            var reply = new TaskCompletionSource<JObject>();
            foreach (var target in targets)
            {
                var copy = (JObject)message.DeepClone();
                copy["MessageType"] = PushData;
                if (copy["SendTime"] == null) copy["SendTime"] = DateTime.UtcNow;
                Relay(copy, target, null, 0, reply);
            }
            if (!((bool?)message["WaitResponse"] ?? false)) reply.TrySetResult(null);
            return reply.Task;
        }

        internal void Accept(DeviceSession session, Device device)
        {
            device.Session = session;
            _devices[device.Id] = device;
            Log?.Invoke("设备已连接：" + device.Name);
        }

        internal void Remove(string id)
        {
            if (_devices.TryRemove(id, out var device)) Log?.Invoke("设备已断开：" + device.Name);
        }

        internal void OnMessage(string senderId, string data)
        {
            if (!_devices.TryGetValue(senderId, out var sender)) return;
            var msg = JObject.Parse(data);
            var others = _devices.Values.Where(d => d.Token == sender.Token && d.Id != sender.Id).ToList();
            switch ((int?)msg["MessageType"])
            {
                case PushData:
                    var toDevice = (string)msg["ToDevice"];
                    foreach (var d in others.Where(d => string.IsNullOrEmpty(toDevice) || string.Equals(d.Name, toDevice, StringComparison.OrdinalIgnoreCase)))
                        Relay((JObject)msg.DeepClone(), d, sender.Id, (int?)msg["Serial"] ?? 0, null);
                    break;
                case RequestSync:
                    foreach (var d in others) d.Session.SendText(data);
                    break;
                case RequestActive:
                    _activeDevices[sender.Token] = sender.Name;
                    var update = new JObject { ["MessageType"] = UpdateDevices, ["ActiveDevice"] = sender.Name }.ToString();
                    foreach (var d in others.Append(sender)) d.Session.SendText(update);
                    break;
                case PushDataResponse:
                    if (!_pending.TryRemove((int?)msg["ReplyTo"] ?? 0, out var p)) break;
                    Log?.Invoke(sender.Name + " 的响应：" + msg.ToString(Newtonsoft.Json.Formatting.None));
                    if (p.senderId == null)
                    {
                        p.reply.TrySetResult(msg);
                    }
                    else if (_devices.TryGetValue(p.senderId, out var origin))
                    {
                        msg["ReplyTo"] = p.serial;
                        origin.Session.SendText(msg.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// The user's active device (the last one that asked to be active), null before any.
        /// </summary>
        public string GetActiveDevice(string token)
        {
            return _activeDevices.TryGetValue(token, out var name) ? name : null;
        }

        private void Relay(JObject msg, Device target, string senderId, int senderSerial, TaskCompletionSource<JObject> reply)
        {
            var serial = Interlocked.Increment(ref _serial);
            if ((bool?)msg["WaitResponse"] ?? false) _pending[serial] = (senderId, senderSerial, reply);
            msg["Serial"] = serial;
            target.Session.SendText(msg.ToString());
        }
    }

    public class DeviceSession : WebSocketBehavior
    {
        public DeviceSession()
        {
            // The client writes an empty cookie value as "".
            CookiesValidator = (request, response) =>
                !string.IsNullOrEmpty(request["token"]?.Value.Trim('"')) && !string.IsNullOrEmpty(request["device"]?.Value.Trim('"'));
        }

        internal Gateway Gateway { get; set; }

        internal void SendText(string data)
        {
            if (State == WebSocketState.Open) Send(data);
        }

        protected override void OnOpen()
        {
            var cookies = Context.CookieCollection;
            var device = new Device
            {
                Id = ID,
                Token = cookies["token"]?.Value,
                Name = Uri.UnescapeDataString(cookies["device"]?.Value ?? ""),
                Note = cookies["deviceNote"]?.Value,
                Type = cookies["deviceType"]?.Value,
            };
            Gateway.Accept(this, device);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsText) Gateway.OnMessage(ID, e.Data);
        }

        protected override void OnClose(CloseEventArgs e)
        {
            Gateway.Remove(ID);
        }
    }
}
