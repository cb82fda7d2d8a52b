using Quicker.Domain.Actions.Runtime;
using Quicker.Utilities;
using Quicker.View;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// Plain stand-in for the text float panels: one small topmost window with a button per
    /// stored action, each running its action on the clipboard's text. The window is kept in an
    /// object field so that this class loads without WPF.
    /// </summary>
    public class TextFloatPanelMgr
    {
        private readonly DataService _dataService;
        private readonly AppServer _appServer;
        private object _window;

        public TextFloatPanelMgr(DataService dataService, AppServer appServer)
        {
            _dataService = dataService;
            _appServer = appServer;
        }

        public bool IsShown => _window != null;

        public void Toggle()
        {
            AppHelper.RunOnUiThread(false, () =>
            {
                if (_window != null)
                {
                    CloseAll();
                    return;
                }
                var window = ActionListWindow.Create("文本浮窗", _dataService.GetActions(), action =>
                    _appServer.ExecuteActionByIdOrName(action.Id, null, false, false, true,
                        ClipboardHelper.TryGetClipboardText(), ActionTrigger.Click));
                window.Topmost = true;
                window.Closed += (s, e) => _window = null;
                _window = window;
                window.Show();
            });
        }

        public void CloseAll()
        {
            AppHelper.RunOnUiThread(false, () =>
            {
                var window = (ActionListWindow)_window;
                _window = null;
                window?.Close();
            });
        }
    }
}
