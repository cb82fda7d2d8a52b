using Quicker.Common.Connect.Protocol.Msg;
using Quicker.Connection.Connect.Protocol;
using Quicker.Connection.Connect.Protocol.Msg;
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
        private ConnectionServerInfo _serverInfo = new ConnectionServerInfo();

        private void SetupWebsocket()
        {
            if (_socket != null)
            {
                ReleaseSocket(_socket);
            }
            _socket = new WebSocket(_serverInfo.Url);

            _socket.SetCookie(new Cookie("token", _tokenContext.GetToken()));
            _socket.SetCookie(new Cookie("device", CommonExtensions.UrlEncode(System.Environment.MachineName)));
            _socket.SetCookie(new Cookie("deviceNote", ""));
            _socket.SetCookie(new Cookie("deviceType", 1.ToString()));
            if (_socket.IsSecure)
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


            if (Status == ClientStatus.Connecting || IsConnected()) return;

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
            if (socket != null)
            {
                socket.OnClose -= SocketOnOnClose;
                socket.OnError -= SocketOnOnError;
                socket.OnMessage -= SocketOnOnMessage;
                socket.OnOpen -= SocketOnOnOpen;
                if (socket.ReadyState == WebSocketState.Open)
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
                int messageType = (int)msgObj["MessageType"];
                switch (messageType)
                {
                    case MessageTypes.MSG_PUSH_DATA:
                        ProcessPushDataMessage(msgObj);
                        break;
                    case MessageTypes.MSG_OPERATION_RESULT:
                        ProcessOperationResultMessage(msgObj);
                        break;
                    case MessageTypes.MSG_UPDATE_DEVICES:
                        ProcessDeviceUpdatesMessage(msgObj);
                        break;
                    case MessageTypes.MSG_REQUEST_SYNC:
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
            if (IsConnected())
            {
                SendMessage(new RequestSyncMessage());
            }
        }


        public void RequestActive()
        {
            if (IsConnected())
            {
                SendMessage(new RequestActiveMessage());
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
                MessageType = MessageTypes.MSG_PUSH_DATA_RESPONSE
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
            _reconnectTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }


        private bool IsConnected()
        {
            return _socket != null && _socket.ReadyState == WebSocketState.Open;
        }

        private void SetTimerConnectionDetectMode()
        {
            _reconnectTimer?.Change(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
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
            _reconnectTimer?.Change(intervalMs, Timeout.Infinite);
            ChangeStatus(ClientStatus.NotConnected, "未连接，等待重试...");
        }

        public void Start(ConnectionServerInfo serverInfo)
        {
            _serverInfo = serverInfo;
            _logger.Info("开始连接服务器：" + serverInfo.Url);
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
