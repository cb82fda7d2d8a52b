using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Quicker.Common.Vm.Share;
using Quicker.Domain;
using Quicker.Domain.Services;
using Quicker.Utilities;
using Quicker.Utilities.Ext;
using WindowsInput.Native;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// Shares key combinations of a leader key as a package through the web API; the package's
    /// link is shown and copied to the clipboard.
    /// </summary>
    public partial class SharePowerKeyWindow : Window
    {
        private readonly PowerKey _powerKey;
        private readonly List<PowerKeyActionItem> _actions;

        public SharePowerKeyWindow(PowerKey powerKey, List<PowerKeyActionItem> actions, string groupName)
        {
            _powerKey = powerKey;
            _actions = actions;
            InitializeComponent();
            LblInfo.Text = $"引导键 {KeyboardHelper.GetKeyName((VirtualKeyCode)powerKey.Key)}，共 {actions.Count} 个组合按键。";
            TxtTitle.Text = groupName;
        }

        private async void BtnShare_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TxtTitle.Text))
            {
                AppHelper.ShowWarning("请输入标题。");
                return;
            }

            var vm = new SharePowerKeyVm
            {
                Title = TxtTitle.Text.Trim(),
                Description = TxtDescription.Text,
                Key = _powerKey.Key,
                KeepOriginKeyFunc = _powerKey.KeepOriginKeyFunc,
                Data = JsonConvert.SerializeObject(_actions)
            };
            BtnShare.IsEnabled = false;
            try
            {
                var ret = await WebConnector.SharePowerKeyAsync(vm).ConfigureAwait(true);
                if (!ret.IsSuccess)
                {
                    AppHelper.ShowWarning(ret.Message);
                    BtnShare.IsEnabled = true;
                    return;
                }

                TxtUrl.Text = ret.Data.Url;
                TxtUrl.Visibility = Visibility.Visible;
                ClipboardHelper.SetText(ret.Data.Url);
                AppHelper.ShowInformation("分享成功，网址已复制到剪贴板。");
            }
            catch (Exception ex)
            {
                AppHelper.ShowWarning(ex.GetMessageWithInner());
                BtnShare.IsEnabled = true;
            }
        }
    }
}
