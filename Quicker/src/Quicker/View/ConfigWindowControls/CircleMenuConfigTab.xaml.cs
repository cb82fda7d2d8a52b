/*
 * Loads the circle menu and gesture options from UserSettings into this tab's controls and writes
 * them back. SetData fills the controls. SaveData first rejects trigger buttons that clash with
 * the panel-opening mouse options or with each other, and only then copies the control values into
 * the settings. Both trigger lists start on the first entry until SetData runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Quicker.Common.Entities;
using Quicker.Domain;
using Quicker.Domain.PowerMouse;
using Quicker.Utilities;

namespace Quicker.View.ConfigWindowControls
{
    public partial class CircleMenuConfigTab : UserControl
    {
        public CircleMenuConfigTab()
        {
            InitializeComponent();
            // Both combo boxes share one list instance with NA first, so index 0 means no trigger.
            CbCircleMenuTrigger.ItemsSource = CbGestureTrigger.ItemsSource =
                new List<KeyButtonCombination>() {KeyButtonCombination.NA , KeyButtonCombination.Middle, KeyButtonCombination.Right, KeyButtonCombination.X1, KeyButtonCombination.X2 };
            
            CbGestureTrigger.SelectedIndex = CbCircleMenuTrigger.SelectedIndex = 0;
        }

        public void SetData(UserSettings userSettings)
        {

            // The settings store triggers as ints, so they are cast back to the enum; the boxed
            // enum then equals the matching list entry by value.
            CbCircleMenuTrigger.SelectedItem = (KeyButtonCombination) userSettings.CircleMenuTrigger;
            CbGestureTrigger.SelectedItem = (KeyButtonCombination) userSettings.GestureTrigger;
            ChkLimitInScreen.IsChecked = userSettings.CircleMenuLimitInScreen;
            ChkHideLabelIfHaveImage.IsChecked = userSettings.CircleMenuHideLabelIfHaveIcon;
            SliderCircleMenuSize.Value = userSettings.CircleMenuSize;
            SliderCircleMenuTimeoutMs.Value = userSettings.CircleMenuTimeoutMs;
            ChkHideGestureTrack.IsChecked = userSettings.GestureHideTrack;
            // The gesture panel is hidden only for non-pro users with no gesture trigger set, so a
            // non-pro user who already has one still sees and can change it.
            if (!AppState.DataService.IsProNow && userSettings.GestureTrigger == 0)
            {
                PnlGesture.Visibility = Visibility.Collapsed;
            }
        }

        public bool SaveData(UserSettings userSettings)
        {
            // All checks run before any field is written, so a rejected save leaves userSettings
            // untouched and returns false.
            if (userSettings.OpenPopWithMiddleClick)
            {
                // Casting to a nullable enum makes an empty selection compare as not equal instead
                // of throwing.
                if ((KeyButtonCombination?)CbCircleMenuTrigger.SelectedItem == KeyButtonCombination.Middle)
                {
                    AppHelper.ShowWarning("中键用于激活面板时，不可用于触发轮盘或手势。");
                    return false;
                }

                if ((KeyButtonCombination?) CbGestureTrigger.SelectedItem == KeyButtonCombination.Middle)
                {
                    
                        AppHelper.ShowWarning("中键用于激活面板时，不可用于触发轮盘或手势。");
                        return false;
                }
            }

            if (userSettings.OpenPopWithRightPressMove)
            {
                if ((KeyButtonCombination?)CbCircleMenuTrigger.SelectedItem == KeyButtonCombination.Right)
                {
                    AppHelper.ShowWarning("按右键移动激活面板时，不可用于触发轮盘。");
                    return false;
                }

                if ((KeyButtonCombination?)CbGestureTrigger.SelectedItem == KeyButtonCombination.Right)
                {
                    AppHelper.ShowWarning("按右键移动激活面板时，不可用于触发轮盘。");
                    return false;
                }
            }

            // NA is excluded so both triggers can be turned off at the same time without counting
            // as a clash; no selection counts as NA.
            if (((KeyButtonCombination?) CbCircleMenuTrigger.SelectedItem ?? KeyButtonCombination.NA) != KeyButtonCombination.NA)
            {
                if ((KeyButtonCombination?) CbCircleMenuTrigger.SelectedItem ==
                    (KeyButtonCombination?) CbGestureTrigger.SelectedItem)
                {
                    AppHelper.ShowWarning("轮盘与手势不可使用相同的触发按键。");
                    return false;
                }
            }
            
            // An empty selection is stored as the NA value.
            userSettings.CircleMenuTrigger = CbCircleMenuTrigger.SelectedItem==null?(int)KeyButtonCombination.NA: (int)(KeyButtonCombination)CbCircleMenuTrigger.SelectedItem;
            userSettings.GestureTrigger = (CbGestureTrigger.SelectedItem == null) ? (int) KeyButtonCombination.NA:(int)(KeyButtonCombination)CbGestureTrigger.SelectedItem;

            userSettings.CircleMenuSize = SliderCircleMenuSize.Value;
            // The slider's double is truncated to an int, so 1500.7 is stored as 1500.
            userSettings.CircleMenuTimeoutMs = (int)SliderCircleMenuTimeoutMs.Value;
            userSettings.CircleMenuLimitInScreen = ChkLimitInScreen.IsChecked == true;
            userSettings.CircleMenuHideLabelIfHaveIcon = ChkHideLabelIfHaveImage.IsChecked == true;

            userSettings.GestureHideTrack = ChkHideGestureTrack.IsChecked == true;

            // True tells the caller that the values passed every check and were written.
            return true;
        }
    }
}
