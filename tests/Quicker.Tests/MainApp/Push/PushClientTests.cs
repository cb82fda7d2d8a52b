using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PushGateway;
using Quicker.Common;
using Quicker.Common.Entities;
using Quicker.Common.Vm.Sync.V4;
using Quicker.Domain;
using Quicker.Domain.Connect;
using Quicker.Domain.Network;
using Quicker.Domain.Services;
using Quicker.Tests.Web;
using Quicker.Utilities._3rd;
using WebSocketSharp;
using Xunit;

namespace Quicker.Tests.MainApp.Push
{
    /// <summary>
    /// One test at a time: the tests share the gateway setting and the AppState globals.
    /// </summary>
    [CollectionDefinition("PushGateway", DisableParallelization = true)]
    public class PushGatewayCollection
    {
    }

    /// <summary>
    /// The push client against the gateway stand-in, hosted in-process on a free port of
    /// 127.0.0.1; the app's data service and app server are set into AppState and signed in to
    /// the web API stand-in as the start does.
    /// </summary>
    [Collection("PushGateway")]
    public class PushClientTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "push-" + Guid.NewGuid().ToString("N"));
        private readonly string _token;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the values Dispose
        /// restores.
        /// </summary>
        private readonly DataService _oldData = AppState.DataService;
        private readonly AppServer _oldServer = AppState.AppServer;
        private readonly List<IDisposable> _cleanup = new List<IDisposable>();
        private readonly DataService _data;
        private Gateway _gateway;

        public PushClientTests()
        {
            Directory.CreateDirectory(_folder);
            // Written before LoadData so the service starts with two actions: a1 echoes its input,
            // a2 writes to stderr and exits 3.
            File.WriteAllText(Path.Combine(_folder, "actions.json"), JsonConvert.SerializeObject(new List<ActionItem>
            {
                new ActionItem { Id = "a1", Title = "Echo", Data = "/bin/cat" },
                new ActionItem { Id = "a2", Title = "Fail", Data = "/bin/sh -c \"echo oops >&2; exit 3\"" },
            }));
            _data = new DataService(_folder);
            _data.LoadData();
            var popupState = new PopupState();
            AppState.DataService = _data;
            WebApi.SignIn().GetAwaiter().GetResult();
            // Read after sign-in; the gateway and the web client must show this same token.
            _token = _data.AccountToken;
            AppState.AppServer = new AppServer(_data, new TinyMessengerHub(), popupState, new PopupMgr(_data, popupState));
            // Port 0 lets the system pick a free port, which is released again for the gateway to
            // bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _gateway = new Gateway(port);
            _gateway.Start();
            // Clients started without server info reach the gateway through this setting.
            Properties.Settings.Default.PushGatewayServer = _gateway.Url;
        }

        public void Dispose()
        {
            // Clients stop before the gateway does, so none is left reconnecting to a closed port.
            _cleanup.ForEach(x => x.Dispose());
            _gateway.Stop();
            AppState.DataService = _oldData;
            AppState.AppServer = _oldServer;
            Directory.Delete(_folder, true);
        }

        private static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(seconds)), "timed out");
        }

        private ConnectionClientMgr StartClient(List<ClientStatus> statuses = null)
        {
            var mgr = new ConnectionClientMgr(new TokenContext());
            if (statuses != null) mgr.StatusChanged += (s, e) => { lock (statuses) statuses.Add(e.Status); };
            // Registered before Start so the client is stopped even if the wait below fails.
            _cleanup.Add(new Stopper(mgr.Stop));
            var devices = _gateway.Devices.Count;
            mgr.Start(new ConnectionServerInfo { Url = _gateway.Url });
            // Connected alone is not enough: the gateway must also list one more device than
            // before, which lets a second client be started.
            WaitFor(() => mgr.Status == ClientStatus.Connected && _gateway.Devices.Count > devices);
            return mgr;
        }

        /// <summary>
        /// Another device of the same user (a phone): a plain WebSocket that keeps what it receives.
        /// </summary>
        private (WebSocket, BlockingCollection<JObject>) ConnectPhone(string token = null)
        {
            var received = new BlockingCollection<JObject>();
            var ws = new WebSocket(_gateway.Url);
            ws.SetCookie(new WebSocketSharp.Net.Cookie("token", token ?? _token));
            ws.SetCookie(new WebSocketSharp.Net.Cookie("device", "PHONE"));
            ws.OnMessage += (s, e) => received.Add(JObject.Parse(e.Data));
            ws.Connect();
            _cleanup.Add(new Stopper(ws.Close));
            WaitFor(() => _gateway.Devices.Any(d => d.Name == "PHONE" && d.Token == (token ?? _token)));
            return (ws, received);
        }

        private JObject PushToApp(object push)
        {
            // The app registers under the machine name.
            var reply = _gateway.Push(Environment.MachineName, JObject.FromObject(push));
            // A completed reply may hold null, as for a push that asks for no response.
            Assert.True(reply.Wait(TimeSpan.FromSeconds(15)), "no response");
            return reply.Result;
        }

        [Fact]
        public void Start_ConnectsReportsStatusReconnectsAfterTheGatewayComesBackAndStops()
        {
            var statuses = new List<ClientStatus>();
            var mgr = StartClient(statuses);
            Assert.Equal(new List<ClientStatus> { ClientStatus.Connecting, ClientStatus.Connected }, statuses.Take(2).ToList());
            Assert.Equal(Environment.MachineName, _gateway.Devices.Single().Name);

            _gateway.Stop();
            WaitFor(() => mgr.Status == ClientStatus.NotConnected);
            // Same port, so the client's stored URL reaches the new gateway; reconnecting may take
            // longer, hence 30 seconds.
            _gateway = new Gateway(_gateway.Port);
            _gateway.Start();
            WaitFor(() => mgr.Status == ClientStatus.Connected, 30);
            WaitFor(() => _gateway.Devices.Count == 1);

            mgr.Stop();
            Assert.Equal(ClientStatus.NotConnected, mgr.Status);
            WaitFor(() => _gateway.Devices.Count == 0);
        }

        [Fact]
        public void SignedIn_TheTokenIsOnTheWebClientAndTheGatewayCookie_AWrongPasswordStaysSignedOutAndIsRefused()
        {
            var mgr = new ConnectionClientMgr(new TokenContext());
            _cleanup.Add(new Stopper(mgr.Stop));
            mgr.Connect();
            WaitFor(() => mgr.Status == ClientStatus.Connected && _gateway.Devices.Count == 1);
            Assert.Equal(_token, _gateway.Devices.Single().Token);
            Assert.Equal(_token, WebConnector.GetClient().DefaultRequestHeaders.Authorization.Parameter);
            mgr.Stop();

            var signedOut = new DataService(_folder);
            AppState.DataService = signedOut;
            // Made pro so that IsProNow being false below can only come from the failed sign-in.
            WebApi.Server.Accounts[Properties.Settings.Default.AccountUserName].IsPro = true;
            Properties.Settings.Default.AccountPassword = "wrong";
            Assert.Null(signedOut.SignInAsync().Result);
            Assert.Null(signedOut.AccountToken);
            Assert.False(signedOut.IsProNow);
            signedOut.TriggerSync().Wait();
            Assert.Null(signedOut.LastSyncTimeUtc);
            var refused = new ConnectionClientMgr(new TokenContext());
            var statuses = new List<ClientStatus>();
            refused.StatusChanged += (s, e) => { lock (statuses) statuses.Add(e.Status); };
            _cleanup.Add(new Stopper(refused.Stop));
            refused.Connect();
            WaitFor(() => refused.Status == ClientStatus.NotConnected);
            Assert.DoesNotContain(ClientStatus.Connected, statuses);
            Assert.Empty(_gateway.Devices);
        }

        [Fact]
        public void StartSyncPush_TheWebApiHoldsTheLocalActionsAndTheAccountsOtherActionsComeBack()
        {
            // Another device of the account synced before: a changed a1 and a new b1.
            WebConnector.DoSync4Async(new SyncVm4 { Profiles = new List<ActionProfile> { new ActionProfile { Id = "PHONE", Actions = new List<ActionItem>
            {
                new ActionItem { Id = "a1", Title = "Echo2", Data = "/bin/cat" },
                new ActionItem { Id = "b1", Title = "FromPhone", Data = "/bin/cat" },
            } } } }).Wait();
            StartClient();
            // Without WaitResponse the push completes with no reply.
            Assert.Null(PushToApp(new { Operation = "START_SYNC" }));
            WaitFor(() => _data.LastSyncTimeUtc != null);

            var held = WebConnector.DoSync4Async(new SyncVm4()).Result.Data.Profiles.Single(x => x.Id == Environment.MachineName);
            // The web API keeps this machine's local actions, not the merged ones: a1 is still
            // Echo.
            Assert.Equal(new[] { "a1:Echo", "a2:Fail" }, held.Actions.Select(x => x.Id + ":" + x.Title));
            var stored = JsonConvert.DeserializeObject<List<ActionItem>>(File.ReadAllText(Path.Combine(_folder, "actions.json")));
            // The local file gets the merge: a1 in the other device's version, b1 appended.
            Assert.Equal(new[] { "a1:Echo2", "a2:Fail", "b1:FromPhone" }, stored.Select(x => x.Id + ":" + x.Title));
        }

        [Fact]
        public void PushedActions_RunAndAnswerWithResultOrError()
        {
            StartClient();
            var resp = PushToApp(new { Operation = "action", Action = "Echo", Data = "你好", WaitResponse = true });
            Assert.Equal(Gateway.PushDataResponse, (int)resp["MessageType"]);
            Assert.Equal("你好", (string)resp["Data"]);
            // Operation is matched ignoring case, and the action by title or id; a failing action
            // answers "Error:" with its stderr.
            var error = (string)PushToApp(new { Operation = "ACTION", Action = "a2", WaitResponse = true })["Data"];
            Assert.StartsWith("Error:", error);
            Assert.Contains("oops", error);
            Assert.Equal("Error:未找到功能：nope", (string)PushToApp(new { Operation = "ACTION", Action = "nope", WaitResponse = true })["Data"]);
            Assert.Equal("Error:不支持的操作类型(FOO)", (string)PushToApp(new { Operation = "FOO", WaitResponse = true })["Data"]);
        }

        [Fact]
        public void PushFromAnotherDevice_IsAnsweredToThatDeviceUnderItsSerial()
        {
            StartClient();
            var (phone, received) = ConnectPhone();
            phone.Send(JsonConvert.SerializeObject(new { MessageType = Gateway.PushData, Serial = 7, Operation = "ACTION", Action = "a1", Data = "abc", WaitResponse = true }));
            Assert.True(received.TryTake(out var resp, TimeSpan.FromSeconds(15)));
            // The answer goes back to the phone and carries its Serial as ReplyTo.
            Assert.Equal(7, (int)resp["ReplyTo"]);
            Assert.Equal("abc", (string)resp["Data"]);
        }

        [Fact]
        public void RequestActive_TheUpdateDevicesAnswerSetsActiveOrInactive()
        {
            var mgr = StartClient();
            var (phone, _) = ConnectPhone();
            // A device of another user, to show that the active device is kept per token.
            ConnectPhone("another user");
            mgr.RequestActive();
            WaitFor(() => mgr.Status == ClientStatus.ActiveState);

            phone.Send(JsonConvert.SerializeObject(new { MessageType = Gateway.RequestActive }));
            // A phone asking to be active makes the app inactive.
            WaitFor(() => mgr.Status == ClientStatus.NotActiveState);
            Assert.Equal("PHONE", _gateway.GetActiveDevice(_token));
            Assert.Null(_gateway.GetActiveDevice("another user"));
        }

        [Fact]
        public void NotifyOtherMachineSync_ReachesTheOtherDeviceWhichStartsItsSync()
        {
            var sender = StartClient();
            var (_, phoneReceived) = ConnectPhone();
            var (_, strangerReceived) = ConnectPhone("another user");
            sender.NotifyOtherMachineSync();
            Assert.True(phoneReceived.TryTake(out var msg, TimeSpan.FromSeconds(10)));
            Assert.Equal(103, (int)msg["MessageType"]);
            Assert.False(SpinWait.SpinUntil(() => _data.LastSyncTimeUtc != null, 500));

            // A second client of the same user now receives the notice and syncs the shared
            // service.
            StartClient();
            sender.NotifyOtherMachineSync();
            WaitFor(() => _data.LastSyncTimeUtc != null);
            // The stranger's device never hears of another user's sync.
            Assert.Empty(strangerReceived);
        }

        private class Stopper : IDisposable
        {
            private readonly Action _stop;
            public Stopper(Action stop) { _stop = stop; }
            public void Dispose() { _stop(); }
        }
    }
}
