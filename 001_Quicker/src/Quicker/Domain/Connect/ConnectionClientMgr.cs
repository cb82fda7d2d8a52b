using ConnectGateV2.Connect.Protocol.Msg;
using ConnectGateV2.Connect.Protocol.Push;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quicker.Domain.Actions;
using Quicker.Domain.Network;
using Quicker.Utilities;
using Quicker.Utilities.Ext;
using System;
using System.Reflection;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Net;

namespace Quicker.Domain.Connect
{
    public class ConnectionClientMgr
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public bool IsDisabled { get; set; } = true;
        private readonly TokenContext _tokenContext;
        private WebSocket _socket;

        private int _lastMsgRecvTime;

        private ClientStatus _status;

        public ConnectionClientMgr(TokenContext tokenContext)
        {
            _tokenContext = tokenContext;
        }

        public ClientStatus Status
        {
            get => _status;
            private set
            {
                _status = value;
                StatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(value));
            }
        }

        public string StatusMessage { get; set; }


        public event EventHandler<ConnectionStatusChangedEventArgs> StatusChanged;

        private void ChangeStatus(ClientStatus status, string message)
        {
            Status = status;
            StatusMessage = message;
        }

        private Timer _reconnectTimer;
        private int _retryConnectCount = 0;

        private void SetupWebsocket()
        {
            if (_socket != null)
            {
                ReleaseSocket(_socket);
            }
            _socket = new WebSocket("wss://connect.pushgate.example:2255/ws");

            _socket.SetCookie(new Cookie("token", _tokenContext.GetToken()));
            _socket.SetCookie(new Cookie("device", System.Environment.MachineName.UrlEncode()));
            _socket.SetCookie(new Cookie("deviceNote", ""));
            _socket.SetCookie(new Cookie("deviceType", 1.ToString()));
            _socket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;

            // Event Handlers
            _socket.OnClose += SocketOnOnClose;
            _socket.OnError += SocketOnOnError;
            _socket.OnMessage += SocketOnOnMessage;
            _socket.OnOpen += SocketOnOnOpen;

            _socket.EmitOnPing = true;
        }



        /// <summary>
        /// 建立连接
        /// </summary>
        public void Connect()
        {
            if (_socket == null)
            {
                SetupWebsocket();
            }


            if (Status == ClientStatus.Connecting || _socket.IsConnected) return;

            _retryConnectCount++;

            ChangeStatus(ClientStatus.Connecting, "连接中...");
            try
            {
                _socket.Connect();
            }
            catch (Exception ex)
            {
                ChangeStatus(ClientStatus.Error, "错误：" + ex.Message);
                _logger.Warn($"长连接建立出错：{ex.GetMessageWithInner()}", ex);
            }
        }

        private void ReleaseSocket(WebSocket socket)
        {
            if (_socket != null)
            {
                socket.OnClose -= SocketOnOnClose;
                socket.OnError -= SocketOnOnError;
                socket.OnMessage -= SocketOnOnMessage;
                socket.OnOpen -= SocketOnOnOpen;
                if (socket.IsConnected)
                {
                    try
                    {
                        socket.Close();
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("关闭旧连接出错：" + ex.Message);
                    }
                }
            }
        }

        private void SocketOnOnOpen(object sender, EventArgs e)
        {
            _lastMsgRecvTime = Environment.TickCount;
            ChangeStatus(ClientStatus.Connected, "已连接");
            _logger.Info("长连接已建立");
            _retryConnectCount = 0;
            SetTimerConnectionDetectMode();
        }

        private void SocketOnOnMessage(object sender, MessageEventArgs e)
        {
            _lastMsgRecvTime = Environment.TickCount;
            if (e.IsText)
            {
                var msgObj = JObject.Parse(e.Data);
                MessageTypes messageType = (MessageTypes)msgObj["MessageType"];
                switch (messageType)
                {
                    case MessageTypes.PushData:
                        ProcessPushDataMessage(msgObj);
                        break;
                    case MessageTypes.OperationResult:
                        ProcessOperationResultMessage(msgObj);
                        break;
                    case MessageTypes.UpdateDevices:
                        ProcessDeviceUpdatesMessage(msgObj);
                        break;
                    case (MessageTypes)103:
                        AppState.DataService.TriggerSync();
                        break;
                }
            }
        }

        private void SocketOnOnError(object sender, ErrorEventArgs e)
        {
            ChangeStatus(ClientStatus.Error, "错误：" + e.Message);
            _logger.Warn("长连接出错：" + e.Message, e.Exception);
            ScheduleReconnect();
        }

        private void SocketOnOnClose(object sender, CloseEventArgs e)
        {
            ChangeStatus(ClientStatus.NotConnected, "未连接");
            _logger.Info("长连接已断开。" + e.Reason);
            ScheduleReconnect();
        }

        public void NotifyOtherMachineSync()
        {
            if (_socket != null && _socket.IsConnected)
            {
                SendMessage(new RequestSyncMessage());
            }
        }


        public void RequestActive()
        {
            if (_socket != null && _socket.IsConnected)
            {
                var msgObj = new RequestActiveMessage();
                SendMessage(msgObj);
            }
            else
            {
                _logger.Warn("当前未连接到服务器，无法请求活动");
            }
        }

        private void SendMessage(object msgObj)
        {
            string strData = JsonConvert.SerializeObject(msgObj);
            this._socket.Send(strData);
        }


        private void ProcessDeviceUpdatesMessage(JObject msgObj)
        {
            var msgData = msgObj.ToObject<UpdateDevicesMessage>();
            bool active = string.Equals(msgData.ActiveDevice,
                                      Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            ChangeStatus(active ? ClientStatus.ActiveState : ClientStatus.NotActiveState,
                $"已连接（{(active ? "活动" : "非活动")}）");
        }

        private void ProcessOperationResultMessage(JObject msgObj)
        {
            var msgData = msgObj.ToObject<OperationResultMessage>();
        }

        private void ProcessPushDataMessage(JObject msgObj)
        {
            var msgData = msgObj.ToObject<PushDataMessage>();
            PushDataResponse resp = new PushDataResponse()
            {
                ReplyTo = msgData.Serial,
                Data = "",
                IsSuccess = true,
                MessageType = (int)MessageTypes.PushDataResponse
            };
            string strOperation = msgData.Operation?.ToUpperInvariant();
            if (string.IsNullOrEmpty(strOperation))
            {
                strOperation = "COPY";
            }
            var ops = strOperation.SplitToList(',', ';');
            foreach (var o in ops)
            {
                switch (o)
                {
                    case "COPY":
                        try
                        {
                            Quicker.Utilities.ClipboardHelper.SetText(msgData.Data);
                            AppHelper.ShowInformation("推送内容已写入剪贴板。", false);
                            resp.Data = "Ok.";
                        }
                        catch (Exception ex)
                        {
                            AppHelper.ShowWarning("推送内容写入剪贴板失败！" + ex.GetMessageWithInner(),false);
                            resp.Data = "Error:" + ex.GetMessageWithInner();
                        }
                        break;
                    case "PASTE":
                        try
                        {
                            ActionHelper.SendTextToWindow(msgData.Data, true,false,50,50);
                            resp.Data = "Ok.";
                        }
                        catch (Exception ex)
                        {
                            AppHelper.ShowWarning("推送内容写入剪贴板失败！" + ex.GetMessageWithInner(),false);
                            resp.Data = "Error:" + ex.GetMessageWithInner();
                        }
                        break;
                    case "ACTION":
                    {
                        var (_, ctx) = AppState.AppServer.ExecuteActionByIdOrName(
                            actionIdOrName: msgData.Action,
                            match: null,
                            closeWhenComplete: false,
                            returnActionContext: msgData.WaitResponse,
                            handleReturnValue: true,
                            initValue: msgData.Data,
                            trigger: Domain.Actions.Runtime.ActionTrigger.Extern);
                        var result = ctx?.ReturnResult;
                        if (!string.IsNullOrEmpty(result))
                        {
                            resp.Data = ctx.ReturnResult;
                        }
                        else if (ctx?.ReturnError ?? false)
                        {
                            resp.Data = "Error:" + ctx?.ErrorMessage;
                        }
                        else
                        {
                            resp.Data = "Ok.";
                        }
                    }
                        break;
                    case "START_SYNC":
                        AppState.DataService.TriggerSync();
                        resp.Data = "Ok.";
                        break;
                    case "OPEN":
                        Quicker.Utilities.AppHelper.TryOpenUrlOrFile(msgData.Data);
                        resp.Data = "Ok.";
                        break;
                    case "INPUT":
                        System.Windows.Forms.SendKeys.SendWait(msgData.Data);
                        resp.Data = "Ok.";
                        break;
                    default:
                        resp.Data = "Error:不支持的操作类型(" + o + ")";
                        break;
                }
            }
            if (msgData.WaitResponse)
            {
                SendMessage(resp);
            }
        }

        public string GetToken()
        {
            return _tokenContext.GetToken();

        }

        private void ReconnectTimerCallback(object state)
        {
            if (IsDisabled)
            {
                StopTimer();
                return;
            }
            if (IsConnected())
            {
                //30秒检查一次连接情况
                SetTimerConnectionDetectMode();
                var detectDeadTime = 125;
                if (this._lastMsgRecvTime < Environment.TickCount - detectDeadTime * 1000)
                {
                    var ok = this._socket.Ping();
                    _logger.Info($"超过了{detectDeadTime}秒没有收到长连接心跳数据，可能断开了，发送ping:" + ok);
                }
            }
            else
            {
                this.Connect();
                ScheduleReconnect();
            }

        }

        private void StopTimer()
        {
            _reconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }


        private bool IsConnected()
        {
            return _socket != null && _socket.IsConnected;
        }

        private void SetTimerConnectionDetectMode()
        {
            _reconnectTimer.Change(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
        }

        private void ScheduleReconnect()
        {
            if (IsDisabled)
            {
                StopTimer();
                return;
            }

            if (IsConnected())
            {
                SetTimerConnectionDetectMode();
                return;
            }
            int intervalMs = new Random().Next(4000, 6000) * _retryConnectCount;
            if (intervalMs > 1000 * 60 * 5)
            {
                //大于5分钟则设为5分钟
                intervalMs = 1000 * 60 * 5;
            }
            _reconnectTimer.Change(intervalMs, Timeout.Infinite);
            ChangeStatus(ClientStatus.NotConnected, "未连接，等待重试...");
        }

        public void Start(ConnectionServerInfo serverInfo)
        {
            _logger.Info("开始连接服务器：wss://connect.pushgate.example:2255/ws");
            _retryConnectCount = 0;
            IsDisabled = false;
            if (_reconnectTimer == null)
            {
                _reconnectTimer = new Timer(ReconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            }

            try
            {
                Connect();
            }
            catch (Exception ex)
            {
                var message = "连接长连接服务出错：" + ex.Message;
                _logger.Warn(message);
                ChangeStatus(ClientStatus.Error, message);
            }
        }
        public void Stop()
        {
            IsDisabled = true;
            CloseCurrentClient();
        }

        private void CloseCurrentClient()
        {
            try
            {
                if (_socket != null)
                {
                    ReleaseSocket(_socket);
                    _socket = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"关闭当前连接出错。{ex.GetMessageWithInner()}", ex);
            }
            ChangeStatus(ClientStatus.NotConnected, "未连接");
        }






    }
}
