using Quicker.View;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// Opens and closes the popup panel (the main PopupWindow, reached through AppState).
    /// </summary>
    public class PopupMgr
    {
        private readonly DataService _dataService;
        private readonly PopupState _popupState;

        public PopupMgr(DataService dataService, PopupState popupState)
        {
            _dataService = dataService;
            _popupState = popupState;
        }

        /// <summary>
        /// Opens the panel by the keyboard: at the mouse when the settings say so, else centred.
        /// </summary>
        public void TriggerPopupByKeyboard()
        {
            if (!_popupState.IsEnabled) return;
            AppState.MainWindow?.ShowPopup(_dataService.Settings.ToMousePosWhenOpenByKeyboard);
        }

        public void ClosePopup()
        {
            AppState.MainWindow?.HidePopup();
        }
    }
}
