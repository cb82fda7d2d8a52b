/*
 * Copies context-menu settings between a UserSettings object and this control's checkbox and text
 * boxes. SetData fills the controls; SaveData builds a new settings object from them and returns
 * false if the interval is not a whole number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quicker.Common.Entities;
using Quicker.Utilities;
using Quicker.Utilities.Ext;

namespace Quicker.View.ConfigWindowControls
{
    /// <summary>
    /// ContextMenuSettingsControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContextMenuSettingsControl : UserControl
    {
        public ContextMenuSettingsControl()
        {
            InitializeComponent();
        }
        public void SetData(UserSettings userSettings)
        {
            // A null ContextMenuSettings is shown with a new instance's defaults, and nothing is
            // stored.
            var conset = userSettings.ContextMenuSettings ?? new ContextMenuSettings();
            ChkEnableCtrlLongCTrigger.IsChecked = conset.EnableControlLongCTrigger;
            TxtTriggerInterval.Text = conset.TriggerIntervalMs.ToString();
            TxtTextSearchUrls.Text = conset.TextSearchUrls;
            TxtImageSearchUrls.Text = conset.ImageSearchUrls;
        }
        public bool SaveData(UserSettings userSettings)
        {
            var contextMenuSettings = new ContextMenuSettings();
            // IsChecked is nullable, so an indeterminate checkbox saves as false.
            contextMenuSettings.EnableControlLongCTrigger = ChkEnableCtrlLongCTrigger.IsChecked == true;
            try
            {
                // Text such as "300" gives 300, while "abc" or an empty box throws.
                contextMenuSettings.TriggerIntervalMs = Convert.ToInt32(TxtTriggerInterval.Text);
            }
            catch (Exception e)
            {
                AppHelper.ShowWarning("请输入触发时间间隔数字（毫秒）。" + e.GetMessageWithInner(), false);
                // userSettings is still unchanged here, because the new object is only assigned at
                // the end.
                return false;
            }

            contextMenuSettings.TextSearchUrls = TxtTextSearchUrls.Text;
            contextMenuSettings.ImageSearchUrls = TxtImageSearchUrls.Text;
            // The whole object is replaced, so any field not set above takes the default of a new
            // ContextMenuSettings.
            userSettings.ContextMenuSettings = contextMenuSettings;
            return true;
        }
    }
}
