/*
 * Settings tab that moves popup-opening options between a UserSettings object and this control's
 * checkboxes, text boxes and hotkey editor. SetData fills the controls from the settings, first
 * moving an older right-press-move flag into CircleMenuTrigger. SaveData runs every check before
 * it writes anything, so a false return leaves the settings untouched; on success it writes every
 * control back. A test button reports which mouse button was pressed on it, and changing the
 * hotkey warns when Alt is part of it.
 */
using log4net;
using Quicker.Utilities;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quicker.View.Hotkeys;

namespace Quicker.View.ConfigWindowControls
{
    public partial class ShowPopupTabContent : UserControl
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ShowPopupTabContent()
        {
            InitializeComponent();
        }

        public void SetData(Common.Entities.UserSettings UserSettings)
        {
            // SetData changes the object it is given: when the circle menu and the
            // right-press-move flag are both on, the trigger type becomes RightPressMove and the
            // flag is cleared. Because this runs before the controls are filled,
            // ChkOpenPopWithRightPressMove then shows as unchecked.
            if (UserSettings.EnableCircleMenu && UserSettings.OpenPopWithRightPressMove)
            {
                UserSettings.CircleMenuTrigger = (int)Common.Entities.CircleMenuTriggerType.RightPressMove;
                UserSettings.OpenPopWithRightPressMove = false;
            }

            ChkMiddleClickOpenPanel.IsChecked = UserSettings.OpenPopWithMiddleClick;
            ChkXButton1ClickOpenPanel.IsChecked = UserSettings.OpenPopWithXButton1Click;
            ChkXButton2ClickOpenPanel.IsChecked = UserSettings.OpenPopWithXButton2Click;
            ChkCtrlMiddleClickOpenPanel.IsChecked = UserSettings.OpenPopWithCtrlMiddleClick;
            ChkCtrlRightClickOpenPanel.IsChecked = UserSettings.OpenPopWithCtrlRightClick;
            ChkOpenPopWithLongMiddlePress.IsChecked = UserSettings.OpenPopWithLongMiddlePress;
            ChkOpenPopWithLongRightPress.IsChecked = UserSettings.OpenPopWithLongRightPress;
            ChkOpenPopWithRightPressMove.IsChecked = UserSettings.OpenPopWithRightPressMove;
            ChkRestoreOriginAction.IsChecked = UserSettings.RestoreOriginEventIfMouseDownTimeout;
            ChkOpenPopWithCircle.IsChecked = UserSettings.OpenPopupWithCircle;
            ChkOpenPopWithWheelLeft.IsChecked = UserSettings.OpenPopWithWheelLeft;
            // Both numbers are written with the invariant culture, so the text carries no
            // culture-specific formatting when SaveData parses it back.
            TxtMoveTriggerDistance.Text = UserSettings.MoveTriggerDistance.ToString(System.Globalization.CultureInfo.InvariantCulture);
            TxtRightBtnPopupDelayMs.Text = UserSettings.RightBtnPopupDelayMs.ToString(System.Globalization.CultureInfo.InvariantCulture);
            ChkEnableReleaseOnButtonTrigger.IsChecked = UserSettings.EnableReleaseOnButtonTrigger;
            ChkEnableHookDetector.IsChecked = UserSettings.EnableHookDetector;
            ChkCtrlKeyOpenPanel.IsChecked = UserSettings.OpenPopWithCtrlClick;
            HotkeyEditor.SetData(UserSettings.OpenWithGlobalHotkey);
            ChkToMousePosWhenOpenByKeyboard.IsChecked = UserSettings.ToMousePosWhenOpenByKeyboard;
            ChkActiveCursorPositionWindowWhenPopupWithKeyboard.IsChecked = UserSettings.ActiveCursorPositionWindowWhenPopupWithKeyboard;
        }


        public bool SaveData(Common.Entities.UserSettings UserSettings)
        {
            // Checks run in a fixed order and stop at the first failure: the press delay must be
            // 30 to 3000, then the move distance must be 1 to 100. A delay of 20, for example,
            // shows a warning and returns false before the distance is looked at.
            if (!AppHelper.ValidateNumberInput(TxtRightBtnPopupDelayMs, 30, 3000))
            {
                AppHelper.ShowWarning("长按触发时间请输入30-3000之间的数字。");
                return false;
            }

            if (!AppHelper.ValidateNumberInput(TxtMoveTriggerDistance, 1, 100))
            {
                AppHelper.ShowWarning("移动触发距离1-100之间的数字。");
                return false;
            }

            // The range checks do not produce the numbers, so both fields are parsed again here.
            // Text that is not an integer is rejected with its own warning.
            if (!int.TryParse(TxtRightBtnPopupDelayMs.Text, out var triggerDelay))
            {
                AppHelper.ShowWarning("长按触发时间请使用数字。");
                return false;
            }

            if (!int.TryParse(TxtMoveTriggerDistance.Text, out var moveTriggerDistance))
            {
                AppHelper.ShowWarning("移动触发距离请填写整数数字。");
                return false;
            }

            // A plain middle click and a long middle press cannot both be enabled. If both boxes
            // are ticked, the save is refused rather than one option being dropped.
            if (ChkOpenPopWithLongMiddlePress.IsChecked == true && ChkMiddleClickOpenPanel.IsChecked == true)
            {
                AppHelper.ShowWarning("不能同时使用按下中键和长按中键激活面板选项。");
                return false;
            }

            // The tri-state IsChecked is compared with true, so a null (indeterminate) checkbox is
            // saved as false.
            UserSettings.OpenPopWithMiddleClick = ChkMiddleClickOpenPanel.IsChecked == true;
            UserSettings.OpenPopWithXButton1Click = ChkXButton1ClickOpenPanel.IsChecked == true;
            UserSettings.OpenPopWithXButton2Click = ChkXButton2ClickOpenPanel.IsChecked == true;
            UserSettings.OpenPopWithCtrlMiddleClick = ChkCtrlMiddleClickOpenPanel.IsChecked == true;
            UserSettings.OpenPopWithCtrlRightClick = ChkCtrlRightClickOpenPanel.IsChecked == true;
            UserSettings.OpenPopWithLongMiddlePress = ChkOpenPopWithLongMiddlePress.IsChecked == true;
            UserSettings.OpenPopWithLongRightPress = ChkOpenPopWithLongRightPress.IsChecked == true;
            UserSettings.OpenPopWithRightPressMove = ChkOpenPopWithRightPressMove.IsChecked == true;
            UserSettings.RestoreOriginEventIfMouseDownTimeout = ChkRestoreOriginAction.IsChecked == true;
            UserSettings.MoveTriggerDistance = moveTriggerDistance;
            UserSettings.RightBtnPopupDelayMs = triggerDelay;
            UserSettings.OpenPopupWithCircle = ChkOpenPopWithCircle.IsChecked == true;
            UserSettings.OpenPopWithWheelLeft = ChkOpenPopWithWheelLeft.IsChecked == true;
            UserSettings.EnableReleaseOnButtonTrigger = ChkEnableReleaseOnButtonTrigger.IsChecked == true;
            UserSettings.OpenPopWithCtrlClick = ChkCtrlKeyOpenPanel.IsChecked == true;
            UserSettings.OpenWithGlobalHotkey = HotkeyEditor.GetKeyData();
            UserSettings.EnableHookDetector = ChkEnableHookDetector.IsChecked == true;
            UserSettings.ToMousePosWhenOpenByKeyboard = ChkToMousePosWhenOpenByKeyboard.IsChecked == true;
            UserSettings.ActiveCursorPositionWindowWhenPopupWithKeyboard = ChkActiveCursorPositionWindowWhenPopupWithKeyboard.IsChecked == true;
            // Saving always turns the circle menu off. As a result, the migration at the top of
            // SetData is skipped when these settings are shown again.
            UserSettings.EnableCircleMenu = false;
            return true;
        }



        private void BtnTestMouseButton_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Buttons not covered by the switch keep their enum name as the label.
            var btn = e.ChangedButton;
            var text = btn.ToString();
            switch (btn)
            {
                case MouseButton.Left:
                    text = "左键";
                    break;
                case MouseButton.Right:
                    text = "右键";
                    break;
                case MouseButton.Middle:
                    text = "中键";
                    break;
                case MouseButton.XButton1:
                    text = "X1键";
                    break;
                case MouseButton.XButton2:
                    text = "X2键";
                    break;
            }
            BtnTestMouseButton.Content = text;
        }

        private void HotkeyEditor_OnHotkeyChanged(object sender, HotkeyDataEventArgs e)
        {
            // A null hotkey passes with no warning.
            if (e.Hotkey == null)
            {
                return;
            }
            // Alt is detected by masking the modifier flags, so it is caught in any combination.
            // The warning is advisory only: the hotkey is still kept and is saved by SaveData.
            if ((e.Hotkey.Modifiers & ModifierKeys.Alt) != 0)
            {
                AppHelper.ShowWarning("Alt通常在各软件中用于激活菜单，可能会导致要操作的内容失去焦点。设置热键请尽量避开Alt。");
            }
        }
    }
}
