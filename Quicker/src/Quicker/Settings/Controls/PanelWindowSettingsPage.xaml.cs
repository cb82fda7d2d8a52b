/*
 * Connects five boolean user settings to toggle controls on a settings page. LoadDataToUi copies
 * each setting into its toggle's checked state, and SaveDataFromUi writes the toggle states back
 * into the same settings object.
 */
namespace Quicker.Settings.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Quicker.Common.Entities;
    using Quicker.Settings.Pages;
    using Quicker.View.Controls;

    /// <summary>
    ///     PanelWindowSettingsPage.xaml 的交互逻辑
    /// </summary>
    public partial class PanelWindowSettingsPage : SettingPage
    {
        public PanelWindowSettingsPage()
        {
            InitializeComponent();
        }


        protected override void LoadDataToUi(UserSettings settings)
        {
            this.ToggleShowActionNewVersionTip.IsChecked = settings.ShowActionNewVersionTip;
            this.ToggleEnableCyclePaging.IsChecked = settings.EnableCyclePaging;
            this.ToggleShowNewExeSettingTips.IsChecked = settings.ShowNewExeSettingTips;
            this.ToggleShowMenuWhenLeftClickEmptyButton.IsChecked = settings.ShowMenuWhenLeftClickEmptyButton;
            this.ToggleHideContextProcessIcon.IsChecked = settings.HideContextProcessIcon;
        }

        protected override bool SaveDataFromUi(UserSettings settings)
        {
            // IsChecked is a nullable bool, so comparing with true turns both unchecked and
            // indeterminate (null) into false.
            settings.ShowActionNewVersionTip = this.ToggleShowActionNewVersionTip.IsChecked == true;
            settings.EnableCyclePaging = this.ToggleEnableCyclePaging.IsChecked == true;
            settings.ShowNewExeSettingTips = this.ToggleShowNewExeSettingTips.IsChecked == true;
            settings.ShowMenuWhenLeftClickEmptyButton = this.ToggleShowMenuWhenLeftClickEmptyButton.IsChecked == true;
            settings.HideContextProcessIcon = this.ToggleHideContextProcessIcon.IsChecked == true;
            // Returns true in every case; this page does no validation that could reject a save.
            return true;
        }
    }
}
