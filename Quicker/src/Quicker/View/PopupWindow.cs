using System;
using System.Windows;
using System.Windows.Controls;
using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Services;
using Quicker.Settings.Code;
using Quicker.Utilities;


namespace Quicker.View
{
    /// <summary>
    /// The popup panel and the app's main window: its handle receives the global hotkeys. The
    /// panel shows a button per stored action; a click runs it and closes the panel.
    /// </summary>
    public class PopupWindow : Window
    {
        private readonly DataService _dataService;
        private readonly AppServer _appServer;
        private readonly WrapPanel _panel = new WrapPanel { Margin = new Thickness(4) };

        public PopupWindow(DataService dataService, AppServer appServer)
        {
            _dataService = dataService;
            _appServer = appServer;
            Title = "面板";
            Width = 420;
            Height = 300;
            Topmost = true;
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.ToolWindow;
            Content = new ScrollViewer { Content = _panel };
            Deactivated += (s, e) => Hide();
            Closing += (s, e) =>
            {
                // Closing the panel only hides it; the app's exit closes it for real.
                if (!IsExiting)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        public bool IsExiting { get; set; }

        public void ShowPopup(bool atMouse)
        {
            AppHelper.RunOnUiThread(false, () =>
            {
                _panel.Children.Clear();
                foreach (var action in _dataService.GetActions())
                {
                    var button = new Button { Content = action.Title, Margin = new Thickness(2), MinWidth = 90, ToolTip = action.Description };
                    button.Click += (s, e) =>
                        _appServer.ExecuteActionByIdOrName(action.Id, null, true, false, true, string.Empty, ActionTrigger.Click);
                    _panel.Children.Add(button);
                }
                if (atMouse)
                {
                    var pos = System.Windows.Forms.Control.MousePosition;
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    Left = pos.X - Width / 2;
                    Top = pos.Y - Height / 2;
                }
                else
                {
                    var area = SystemParameters.WorkArea;
                    Left = area.Left + (area.Width - Width) / 2;
                    Top = area.Top + (area.Height - Height) / 2;
                }
                Show();
                Activate();
            });
        }

        public void HidePopup()
        {
            AppHelper.RunOnUiThread(true, Hide);
        }

        /// <summary>
        /// The per-program settings: the settings window on its program list page.
        /// </summary>
        public void ShowExeSettingsWindow()
        {
            AppWindowManager.ShowSettingsWindow(SettingPageId.BlockList);
        }
    }
}
