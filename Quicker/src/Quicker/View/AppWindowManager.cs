using System.Linq;
using System.Windows;
using Quicker.Domain;
using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Messages;
using Quicker.Domain.Services;
using Quicker.Settings.Code;
using Quicker.Utilities;
using Quicker.View.LeftButton;
using Quicker.View.PowerKeys;
using Quicker.View.Settings;

namespace Quicker.View
{
    /// <summary>
    /// Opens the app's windows.
    /// </summary>
    public static class AppWindowManager
    {
        /// <summary>
        /// Opens the settings window on the given page, else on the page last shown.
        /// </summary>
        public static void ShowSettingsWindow(SettingPageId? page)
        {
            var target = page ?? AppRunningState.LastSettingPage ?? SettingPageId.BasicInfo;
            AppRunningState.LastSettingPage = target;
            AppHelper.RunOnUiThread(false, () => SettingsWindow.ShowOnPage(target));
        }

        public static void ShowPowerKeysWindow()
        {
            AppHelper.RunOnUiThread(false, () => new PowerKeysManageWindow(AppState.DataService).Show());
        }

        /// <summary>
        /// Opens the left-button manager; its saved set is stored and enabled.
        /// </summary>
        public static void ShowLeftButtonPlusWindow()
        {
            AppHelper.RunOnUiThread(false, () =>
            {
                var win = new LeftButtonPlusManagementWindow();
                win.Closed += (s, e) =>
                {
                    if (win.WindowResult != true) return;
                    var data = AppState.DataService;
                    data.SaveLeftButtonPlusActions(win.GetResultActions());
                    data.Settings.EnableLeftButtonPlus = win.IsLeftButtonPlusEnabled;
                    data.TriggerSaveSettings();
                    AppState.Hub.NotifyUserSettingsChange(win);
                };
                win.Show();
            });
        }

        /// <summary>
        /// Plain stand-in for the search window: the stored actions filtered by their title;
        /// Enter or a double click runs the chosen one.
        /// </summary>
        public static void ShowSearchWindow()
        {
            AppHelper.RunOnUiThread(false, () =>
            {
                ActionListWindow window = null;
                window = ActionListWindow.Create("搜索", AppState.DataService.GetActions(), action =>
                {
                    window.Close();
                    AppState.AppServer.ExecuteActionByIdOrName(action.Id, null, false, false, true, string.Empty, ActionTrigger.Search);
                }, true);
                window.Show();
                window.Activate();
            });
        }

        /// <summary>
        /// Plain stand-in for the dashboard: the app's state and the stored actions, each runnable.
        /// </summary>
        public static void ShowDashboardWindow()
        {
            AppHelper.RunOnUiThread(false, () =>
            {
                var data = AppState.DataService;
                var failed = AppState.HotkeyMgr?.FailedHotkeys.ToList();
                var header = $"当前程序：{AppState.CurrentProcessName}\n"
                             + $"运行中的功能：{AppState.AppServer.RunningActionCount}\n"
                             + $"上次同步：{(data.LastSyncTimeUtc?.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") ?? "无")}\n"
                             + (failed != null && failed.Count > 0 ? "注册失败的快捷键：" + string.Join("，", failed) : "");
                var window = ActionListWindow.Create("仪表盘", data.GetActions(), action =>
                    AppState.AppServer.ExecuteActionByIdOrName(action.Id, null, false, false, true, string.Empty, ActionTrigger.Click),
                    false, header);
                window.Show();
                window.Activate();
            });
        }
    }
}
