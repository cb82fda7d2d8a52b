using Quicker.Domain;
using Quicker.Domain.Messages;
using Quicker.View.LeftButton;
using Quicker.View.PowerKeys;

namespace Quicker.View
{
    /// <summary>
    /// The start's entries to the power-key manager and the left-button manager; it builds with
    /// their windows (issue 7).
    /// </summary>
    public static partial class AppWindowManager
    {
        static partial void OpenPowerKeysWindow()
        {
            new PowerKeysManageWindow(AppState.DataService).Show();
        }

        static partial void OpenLeftButtonPlusWindow()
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
        }
    }
}
