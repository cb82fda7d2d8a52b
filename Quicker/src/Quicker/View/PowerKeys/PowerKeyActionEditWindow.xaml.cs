using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quicker.Common.QuickActions;
using Quicker.Domain;
using Quicker.Domain.Services;
using Quicker.Utilities;
using Quicker.View.Hotkeys;
using WindowsInput.Native;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// Edits one key combination of a leader key; Result holds the edited combination, a new
    /// object, after the dialog is confirmed.
    /// </summary>
    public partial class PowerKeyActionEditWindow : Window
    {
        private readonly PowerKeyActionItem _item;
        private readonly PowerKey _powerKey;
        private readonly DataService _dataService;

        /// <param name="item">The combination to edit; null for a new one, which starts in the given group.</param>
        public PowerKeyActionEditWindow(PowerKeyActionItem item, PowerKey powerKey, DataService dataService, string group)
        {
            _item = item;
            _powerKey = powerKey;
            _dataService = dataService;
            InitializeComponent();

            LblPowerKey.Text = "引导键：" + KeyboardHelper.GetKeyName((VirtualKeyCode)powerKey.Key);
            // Virtual key codes of Shift, Ctrl and Alt.
            var adornKeys = new List<KeyItem> { new KeyItem { Key = 0, Name = "无" } };
            adornKeys.AddRange(new[] { 0x10, 0x11, 0x12 }.Select(x => new KeyItem { Key = x, Name = KeyboardHelper.GetKeyName((VirtualKeyCode)x) }));
            CbAdornKey.ItemsSource = adornKeys;

            var data = item ?? new PowerKeyActionItem { Group = group };
            CbAdornKey.SelectedItem = adornKeys.FirstOrDefault(x => x.Key == (data.AdornKey ?? 0)) ?? adornKeys[0];
            if (data.SecondaryKey != null)
            {
                KeyEditor.Hotkey = new Hotkey((VirtualKeyCode)data.SecondaryKey.Value, ModifierKeys.None);
            }
            TxtProcess.Text = data.BindingProcessName;
            TxtGroup.Text = data.Group;
            ChkEnable.IsChecked = !data.IsDisabled;
            QuickActionEditor.SetData(data);
            QuickActionEditorForLongPress.SetData(data.CreateLongPressTempItem());
            TxtLongPressNotification.Text = data.LongPressNotification;
        }

        public PowerKeyActionItem Result { get; private set; }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            var key = KeyEditor.Hotkey?.Key;
            if (key == null)
            {
                AppHelper.ShowWarning("请输入按键。");
                return;
            }

            var adornKey = (CbAdornKey.SelectedItem as KeyItem)?.Key ?? 0;
            var result = new PowerKeyActionItem
            {
                AdornKey = adornKey == 0 ? (int?)null : adornKey,
                SecondaryKey = (int)key.Value,
                BindingProcessName = TxtProcess.Text.Trim(),
                Group = TxtGroup.Text.Trim(),
                IsDisabled = ChkEnable.IsChecked != true,
                LongPressNotification = TxtLongPressNotification.Text
            };
            QuickActionEditor.SaveData(result);
            var longPress = new TempQuickActionItem();
            QuickActionEditorForLongPress.SaveData(longPress);
            result.LongPressActionType = longPress.ActionType;
            result.LongPressData = longPress.Data;

            // One leader key may hold a combination only once per process.
            if (_powerKey.KeyActions.Any(x => x != _item && x.AdornKey == result.AdornKey && x.SecondaryKey == result.SecondaryKey
                                              && string.Equals(x.BindingProcessName ?? "", result.BindingProcessName, StringComparison.OrdinalIgnoreCase)))
            {
                AppHelper.ShowWarning("已经存在相同的按键组合。");
                return;
            }

            if (result.ActionType == QuickActionType.搜索 && !string.IsNullOrEmpty(result.Data)
                && _dataService.GetActionById(result.Data) == null && _dataService.GetActionByTitle(result.Data) == null)
            {
                AppHelper.ShowWarning("没有找到动作：" + result.Data);
                return;
            }

            Result = result;
            DialogResult = true;
        }
    }
}
