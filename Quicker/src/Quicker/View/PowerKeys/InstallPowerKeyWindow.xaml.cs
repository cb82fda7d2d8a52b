using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Quicker.Common.Vm.Share;
using Quicker.Domain;
using Quicker.Utilities;
using WindowsInput.Native;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// Chooses the leader key and the combinations of a downloaded package; Key and Actions hold
    /// them after the dialog is confirmed.
    /// </summary>
    public partial class InstallPowerKeyWindow : Window
    {
        public InstallPowerKeyWindow(IDictionary<int, PowerKey> powerKeys, SharedPowerKeyDto data)
        {
            InitializeComponent();
            LblInfo.Text = $"{data.Title}（分享者：{data.UserName}）\n{data.Description}";
            var keys = powerKeys.Keys.Union(new[] { data.Key }).OrderBy(x => x)
                .Select(x => new KeyItem
                {
                    Key = x,
                    Name = KeyboardHelper.GetKeyName((VirtualKeyCode)x) + (powerKeys.ContainsKey(x) ? "（已有，合并）" : "（新建）")
                }).ToList();
            CbKey.ItemsSource = keys;
            CbKey.SelectedItem = keys.First(x => x.Key == data.Key);
            LvActions.ItemsSource = JsonConvert.DeserializeObject<List<PowerKeyActionItem>>(data.Data ?? "")
                                    ?? new List<PowerKeyActionItem>();
            Loaded += (s, e) => LvActions.SelectAll();
        }

        public int Key { get; private set; }

        public List<PowerKeyActionItem> Actions { get; private set; }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            if (LvActions.SelectedItems.Count == 0)
            {
                AppHelper.ShowWarning("请选择要安装的组合按键。");
                return;
            }

            Key = ((KeyItem)CbKey.SelectedItem).Key;
            Actions = LvActions.SelectedItems.Cast<PowerKeyActionItem>().ToList();
            DialogResult = true;
        }
    }
}
