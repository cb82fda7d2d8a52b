using Quicker.Domain.Services;
using Quicker.Utilities._3rd;
using Quicker.View;

namespace Quicker.Domain
{
    /// <summary>
    /// The running app's shared objects, filled by the app start. The hotkey manager and the main
    /// window are kept in object fields so that loading this class needs no WPF type (tests run it
    /// under Mono).
    /// </summary>
    public static class AppState
    {
        private static object _hotkeyMgr;
        private static object _mainWindow;

        public static DataService DataService { get; set; }

        public static AppServer AppServer { get; set; }

        public static ITinyMessengerHub Hub { get; set; }

        public static PopupMgr PopupMgr { get; set; }

        public static TextFloatPanelMgr TextFloatPanelMgr { get; set; }

        public static HotKeyMgr HotkeyMgr
        {
            get => (HotKeyMgr)_hotkeyMgr;
            set => _hotkeyMgr = value;
        }

        public static PopupWindow MainWindow
        {
            get => (PopupWindow)_mainWindow;
            set => _mainWindow = value;
        }

        /// <summary>
        /// Name of the foreground process (without ".exe"), updated when the foreground window
        /// changes.
        /// </summary>
        public static string CurrentProcessName { get; set; } = string.Empty;
    }
}
