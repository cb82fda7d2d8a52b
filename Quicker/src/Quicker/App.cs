using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Quicker.Domain;
using Quicker.Domain.Connect;
using Quicker.Domain.Messages;
using Quicker.Domain.Network;
using Quicker.Domain.Services;
using Quicker.Utilities;
using Quicker.Utilities._3rd;
using Quicker.Utilities.UI;
using Quicker.Utilities.Win32;
using Quicker.View;

namespace Quicker
{
    /// <summary>
    /// The app start: creates the services and the main window, registers the hotkeys on the
    /// window's handle, follows the foreground program, offers the app's windows in a tray icon
    /// menu, signs in with the account of the settings and starts the push client. Exit stops the
    /// push client and releases the hotkeys.
    /// </summary>
    public class App : Application
    {
        private HotKeyMgr _hotKeyMgr;
        private PopupWindow _mainWindow;
        private TrayMenu _tray;
        private DispatcherTimer _foregroundTimer;
        private ConnectionClientMgr _connectionClientMgr;

        [STAThread]
        public static void Main()
        {
            var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            app.Run();
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.BasicConfigurator.Configure();
            AppHelper.UiAvailable = true;

            var dataService = new DataService(DataService.DefaultDataFolder);
            dataService.LoadData();
            var hub = new TinyMessengerHub();
            var popupState = new PopupState();
            var popupMgr = new PopupMgr(dataService, popupState);
            var appServer = new AppServer(dataService, hub, popupState, popupMgr);
            var textFloatPanelMgr = new TextFloatPanelMgr(dataService, appServer);
            _mainWindow = new PopupWindow(dataService, appServer);

            AppState.DataService = dataService;
            AppState.Hub = hub;
            AppState.PopupMgr = popupMgr;
            AppState.AppServer = appServer;
            AppState.TextFloatPanelMgr = textFloatPanelMgr;
            AppState.MainWindow = _mainWindow;

            // The hotkeys need the main window's handle; they re-register on settings changes.
            _hotKeyMgr = new HotKeyMgr(_mainWindow, hub, dataService, popupMgr, appServer, popupState, textFloatPanelMgr);
            _mainWindow.SourceInitialized += (s, a) => _hotKeyMgr.SetupHotkeys();
            new WindowInteropHelper(_mainWindow).EnsureHandle();

            StartForegroundWatcher(hub);

            _tray = new TrayMenu("面板", () => _mainWindow.ShowPopup(false));
            _tray.Add("打开面板", () => _mainWindow.ShowPopup(false));
            _tray.Add("搜索", appServer.ShowSearchWindow);
            _tray.Add("仪表盘", appServer.ShowDashboardWindow);
            _tray.Add("文本浮窗", appServer.ToggleTextFloatWindow);
            _tray.Add("设置", () => AppWindowManager.ShowSettingsWindow(null));
            _tray.Add("扩展热键", AppWindowManager.ShowPowerKeysWindow);
            _tray.Add("左键增强", AppWindowManager.ShowLeftButtonPlusWindow);
            _tray.Add("暂停/恢复弹出", appServer.TogglePause);
            _tray.Add("停止运行中的功能", appServer.StopAllRunningAction);
            _tray.Add("退出", Shutdown);

            // The push client connects with the signed-in account's token.
            await dataService.SignInAsync();
            _connectionClientMgr = new ConnectionClientMgr(new TokenContext()) { IsDisabled = false };
            _connectionClientMgr.Start(new ConnectionServerInfo { Url = Quicker.Properties.Settings.Default.PushGatewayServer });
        }

        /// <summary>
        /// Follows the foreground window's program and announces each change, so that action
        /// hotkeys follow it.
        /// </summary>
        private void StartForegroundWatcher(ITinyMessengerHub hub)
        {
            _foregroundTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            _foregroundTimer.Tick += (s, e) =>
            {
                var name = NativeMethods.GetWindowExe(NativeMethods.GetForegroundWindow(), false);
                if (string.IsNullOrEmpty(name) || name == AppState.CurrentProcessName) return;
                AppState.CurrentProcessName = name;
                hub.NotifyActiveProcessChange(this, name);
            };
            _foregroundTimer.Start();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _foregroundTimer?.Stop();
            _connectionClientMgr?.Stop();
            _hotKeyMgr?.ReleaseHotKeys();
            _tray?.Dispose();
            if (_mainWindow != null)
            {
                _mainWindow.IsExiting = true;
                _mainWindow.Close();
            }
            base.OnExit(e);
        }
    }
}
