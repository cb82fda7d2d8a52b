/*
 * A WPF settings tab that shows general options and saves some of them as soon as the user changes
 * them. Auto-start is read from and written to the current user's Run registry key, the update
 * channel goes to application settings, and the proxy flag goes to ConfigHelper, after which
 * WebConnector is told to refresh. The remaining checkboxes are filled from a UserSettings object
 * in SetData and copied back in SaveData, both called from outside. OnLoaded reads the immediately
 * saved options from their stores.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using log4net;
using Microsoft.Win32;
using Quicker.Common.Entities;
using Quicker.Domain.Services;
using Quicker.Utilities;

namespace Quicker.View.ConfigWindowControls
{
    /// <summary>
    /// BasicInfoTabContent.xaml 的交互逻辑
    /// </summary>
    public partial class BasicInfoTabContent : UserControl
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public BasicInfoTabContent()
        {
            InitializeComponent();
            // Reading happens on Loaded rather than in the constructor, so it repeats whenever the
            // control is loaded again.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadAutoStart();
            ChkUseSystemProxy.IsChecked = ConfigHelper.UseSystemProxy;
            LoadVersionChannel();
        }

        private void LoadVersionChannel()
        {
            // Any stored value other than "fast", including null, selects the slow channel.
            RbChannelFast.IsChecked = Properties.Settings.Default.Channel == "fast";
            // Setting a radio button to true raises its Checked handler, which calls
            // SaveVersionChannel, so loading also writes the channel back.
            RbChannelSlow.IsChecked = !RbChannelFast.IsChecked;
        }

        private void SaveVersionChannel()
        {
            try
            {
                // Any state other than the fast button being checked is saved as "slow".
                Properties.Settings.Default.Channel = RbChannelFast.IsChecked == true ? "fast" : "slow";
                Properties.Settings.Default.Save();
            }
            catch (Exception e)
            {
                AppHelper.ShowWarning("保存失败！" + e.Message, true);
            }
        }

        private void LoadAutoStart()
        {
            // The key is opened read-only and is null when it does not exist.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", false);
            try
            {
                // Auto-start counts as enabled whenever a "Quicker" value exists, whatever path it
                // holds.
                if (rk == null
                || rk.GetValue("Quicker") == null)
                    ChkAutoStart.IsChecked = false;
                else
                    ChkAutoStart.IsChecked = true;
            }
            finally
            {
                rk?.Dispose();
            }
        }

        public void SetData(UserSettings UserSettings)
        {
            ChkShowStartTip.IsChecked = UserSettings.ShowStartupTip;
            ChkShowMenuWhenLeftClickEmptyButton.IsChecked = UserSettings.ShowMenuWhenLeftClickEmptyButton;
            ChkEnableCyclePaging.IsChecked = UserSettings.EnableCyclePaging;
            ChkShowTextFloatPanel.IsChecked = UserSettings.EnableTextFloatingPanel;
            ChkShowActionNewVersionTip.IsChecked = UserSettings.ShowActionNewVersionTip;
            ChkShowNewExeSettingTips.IsChecked = UserSettings.ShowNewExeSettingTips;

        }

        /// <summary>
        /// Unchecked and indeterminate boxes are both stored as false, and the result is always
        /// true.
        /// </summary>
        public bool SaveData(UserSettings UserSettings)
        {
            UserSettings.ShowStartupTip = ChkShowStartTip.IsChecked == true;
            UserSettings.ShowMenuWhenLeftClickEmptyButton = ChkShowMenuWhenLeftClickEmptyButton.IsChecked == true; ;
            UserSettings.EnableCyclePaging = ChkEnableCyclePaging.IsChecked == true;
            UserSettings.EnableTextFloatingPanel = ChkShowTextFloatPanel.IsChecked == true;
            UserSettings.ShowActionNewVersionTip = ChkShowActionNewVersionTip.IsChecked == true;
            UserSettings.ShowNewExeSettingTips = ChkShowNewExeSettingTips.IsChecked == true;
            return true;
        }

        private void SaveAutoStart()
        {
            try
            {
                if (ChkAutoStart.IsChecked == true)
                {
                    // Registry key names are case-insensitive, so the differently cased path
                    // passed to CreateSubKey refers to the same key.
                    var rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    if (rk == null)
                        rk = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
                    try
                    {
                        rk.SetValue("Quicker", AppHelper.GetAppExePath());
                    }
                    finally
                    {
                        if (rk != null)
                            rk.Close();
                    }
                }
                else
                {
                    var rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                    try
                    {
                        // Passing false means an absent value is not an error, and a missing key
                        // leaves nothing to remove.
                        rk?.DeleteValue("Quicker", false);
                    }
                    finally
                    {
                        rk?.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and shown but not rethrown, so the click handler still
                // re-reads the registry afterwards.
                _logger.Error("自动启动写入注册表失败：" + ex.Message, ex);
                AppHelper.ShowWarning("自动启动选项注册表写入失败，请将Quicker加入安全软件的信任列表。" + ex.Message, true);
            }
        }

        private void ChkAutoStart_OnClick(object sender, RoutedEventArgs e)
        {
            // The requested state is captured before LoadAutoStart overwrites the checkbox with
            // what the registry actually holds.
            var val = ChkAutoStart.IsChecked == true;
            SaveAutoStart();
            LoadAutoStart();
            // A mismatch means the write did not take effect, for example ticking the box while
            // the value could not be created.
            if (ChkAutoStart.IsChecked != val)
            {
                AppHelper.ShowWarning("无法保存自动启动选项，可能没有权限或被安全软件拦截。", false);
            }
        }

        /// <summary>
        /// Both channel buttons share one save, which reads only RbChannelFast to decide the value.
        /// </summary>
        private void RbChannelSlow_OnChecked(object sender, RoutedEventArgs e)
        {
            SaveVersionChannel();
        }

        private void RbChannelFast_OnChecked(object sender, RoutedEventArgs e)
        {
            SaveVersionChannel();
        }

        private void ChkUseSystemProxy_OnClick(object sender, RoutedEventArgs e)
        {
            // The proxy choice is stored and applied immediately rather than through SaveData.
            ConfigHelper.UseSystemProxy = ChkUseSystemProxy.IsChecked == true;
            WebConnector.UpdateProxySettings();
        }
    }
}
