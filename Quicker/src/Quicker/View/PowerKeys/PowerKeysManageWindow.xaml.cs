/*
 * Provides the window for managing "power keys": each is a trigger key, stored in a dictionary
 * keyed by its virtual-key code, that owns a list of key-combination actions. The dictionary is
 * loaded once in the constructor and shared by every handler. Handlers change it in place, write
 * the whole dictionary back through Save, and then redraw with UpdateKeyList or UpdateUi. The key
 * combo box decides SelectedKeyCode, and through it CurrentPowerKey. The group tabs filter the
 * action list and are rebuilt from the actions' group names each time UpdateUi runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Quicker.Common.QuickActions;
using Quicker.Domain;
using Quicker.Domain.Messages;
using Quicker.Domain.Services;
using Quicker.Utilities;
using Quicker.Utilities._3rd;
using Quicker.Utilities.Ext;
using Quicker.View.Settings;
using WindowsInput.Native;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    ///     PowerKeysManageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PowerKeysManageWindow : Window
    {
        private readonly DataService _dataService;
        /// <summary>
        /// Maps a virtual-key code to its PowerKey; each entry's PowerKey.Key is kept equal to its
        /// dictionary key, and the entire map is what Save persists.
        /// </summary>
        private IDictionary<int, PowerKey> _powerKeys;

        public PowerKeysManageWindow(DataService dataService)
        {
            Groups = new SmartCollection<GroupItem>();
            _dataService = dataService;
            InitializeComponent();
            // Outside the pro state the tip shows the trial end date taken from the data service.
            if (_dataService.IsProNow)
            {
                PnlVersionTip.Visibility = Visibility.Collapsed;
            }
            else
            {
                PnlVersionTip.Visibility = Visibility.Visible;
                LblVersionTip.Text = "此功能为专业版功能，免费版可试用半年。(" +
                                     _dataService.GetDemoEndDate().ToString("yyyy-MM-dd") + "到期)";
            }

            _powerKeys = _dataService.GetPowerKeys();
            // An empty dictionary stands in for missing data, so every later lookup and add can
            // assume a non-null map.
            if (_powerKeys == null)
            {
                _powerKeys = new Dictionary<int, PowerKey>();
            }

            // The mouse-button entries are created on every open when absent, so deleting one only
            // lasts until the window is opened again.
            AddMouseKeys(_powerKeys);
            UpdateKeyList();

            // UpdateUi is run again on Loaded so the group tabs and the action filter are set up
            // once the tab control is bound to Groups.
            Loaded += OnLoaded;
            GroupTab.ItemsSource = Groups;
        }

        public SmartCollection<GroupItem> Groups { get; set; }
        /// <summary>
        /// Set only from the combo box selection; it must be null or a code present in _powerKeys.
        /// </summary>
        private int? SelectedKeyCode { get; set; }
        /// <summary>
        /// The dictionary indexer throws when the code is absent, so the selection has to stay in
        /// step with the dictionary.
        /// </summary>
        public PowerKey CurrentPowerKey => SelectedKeyCode == null ? null : _powerKeys[SelectedKeyCode.Value];

        private void AddMouseKeys(IDictionary<int, PowerKey> powerKeys)
        {
            // Missing mouse buttons are added disabled, keep their original function, and start
            // with no actions; entries already present are left untouched.
            void Add(int mouseKeyCode)
            {
                if (!powerKeys.ContainsKey(mouseKeyCode))
                {
                    var powerKey = new PowerKey
                    {
                        IsEnabled = false
                    };
                    powerKey.Key = mouseKeyCode;
                    powerKey.KeepOriginKeyFunc = true;
                    powerKey.Id = Guid.NewGuid();
                    powerKey.KeyActions = new List<PowerKeyActionItem>();
                    powerKeys.Add(mouseKeyCode, powerKey);
                }
            }

            Add((int) VirtualKeyCode.MBUTTON); //中间键
            Add((int) VirtualKeyCode.RBUTTON); //右键
            Add((int) VirtualKeyCode.XBUTTON1); //X1
            Add((int) VirtualKeyCode.XBUTTON2); //X2
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }

        public void UpdateKeyList(VirtualKeyCode? selectKey = null)
        {
            // Items are listed in ascending key-code order, with a display name from
            // KeyboardHelper.
            var list = _powerKeys.Keys
                .Select(x => new KeyItem { Key = x, Name = KeyboardHelper.GetKeyName((VirtualKeyCode)x) })
                .OrderBy(x => x.Key).ToList();
            CbPowerKeys.ItemsSource = list;
            // Selection rule: an explicit key wins; otherwise the lowest-coded enabled key;
            // otherwise the first list item. For example, with only the four disabled mouse
            // buttons, index 0 is picked, which is the button with the lowest code.
            if (selectKey != null)
            {
                CbPowerKeys.SelectedItem = list.FirstOrDefault(x => x.Key == (int)selectKey.Value);
            }
            else
            {
                var firstEnabledKey = _powerKeys.Values.OrderBy(x => x.Key).FirstOrDefault(x => x.IsEnabled)?.Key;
                if (firstEnabledKey != null)
                {
                    CbPowerKeys.SelectedItem = list.FirstOrDefault(x => x.Key == firstEnabledKey);
                }
                else if (CbPowerKeys.Items.Count > 0)
                {
                    CbPowerKeys.SelectedIndex = 0;
                }
            }
        }

        private void CbPowerKeys_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedKeyCode = (CbPowerKeys.SelectedItem as KeyItem)?.Key;
            UpdateUi();
        }

        private void UpdateUi()
        {
            // With no selected key the action list is cleared and the editing area is dimmed and
            // disabled rather than hidden.
            if (CurrentPowerKey == null)
            {
                LvActions.ItemsSource = null;
                GridContent.IsEnabled = false;
                GridContent.Opacity = 0.5;
                return;
            }

            GridContent.IsEnabled = true;
            GridContent.Opacity = 1;
            ChkEnable.IsChecked = CurrentPowerKey.IsEnabled;
            ChkEnableDefaultAction.IsChecked = CurrentPowerKey.KeepOriginKeyFunc;
            // The keep-original checkbox is locked for codes at or below XBUTTON2, which covers
            // the four mouse buttons added by AddMouseKeys, so their keep-original flag stays as
            // stored.
            ChkEnableDefaultAction.IsEnabled = CurrentPowerKey.Key > (int)VirtualKeyCode.XBUTTON2;
            UpdateGroups();
            // A fresh sorted sequence is bound each time, ordered by modifier key, then secondary
            // key, then process name. Because of that, the filter must be attached again to the
            // new default view on the next line.
            LvActions.ItemsSource = CurrentPowerKey.KeyActions.OrderBy(x => x.AdornKey)
                .ThenBy(x => x.SecondaryKey).ThenBy(x => x.BindingProcessName);
            CollectionViewSource.GetDefaultView(LvActions.ItemsSource).Filter = ActionFilter;
        }

        private void Save()
        {
            // Every change persists the whole dictionary, not just the edited key.
            _dataService.SavePowerKeysData(_powerKeys);
        }

        private void RefreshActionList()
        {
            // ItemsSource is null while no key is selected, and the default view is then null,
            // hence the null check.
            CollectionViewSource.GetDefaultView(LvActions.ItemsSource)?.Refresh();
        }

        /// <summary>
        /// "__all_items" shows everything. "__not_grouped" matches actions whose group is null or
        /// empty. Any other tab shows only actions whose group equals its name exactly.
        /// </summary>
        private bool ActionFilter(object obj)
        {
            if (GroupTab.SelectedItem == null) return true;
            var groupName = (GroupTab.SelectedItem as GroupItem).Group;
            if (groupName == "__all_items") return true;
            var item = obj as PowerKeyActionItem;
            if (groupName == "__not_grouped" && string.IsNullOrEmpty(item?.Group)) return true;
            return string.Equals(item?.Group, groupName);
        }

        #region 配置

        private void BtnConfig_OnClick(object sender, RoutedEventArgs e)
        {
            var control = new PowerKeysOptionsConfigControl();
            control.SetData(_dataService.Settings);
            var wd = new CommonHostWindow(control) { Owner = this, Title = "扩展热键选项" };
            var ret = wd.ShowDialog();
            // Settings are copied back and saved only when the dialog returns true; after saving,
            // the hub is told that the user settings changed.
            if (ret != true) return;
            control.SaveData(_dataService.Settings);
            _dataService.SaveSettings(_dataService.Settings);
            AppState.Hub.NotifyUserSettingsChange(this);
        }

        #endregion

        #region Action

        private void OnItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListViewItem)sender).Content is PowerKeyActionItem item)
            {
                EditActionItem(item);
            }
        }

        private void BtnEditActionItem_OnClick(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as PowerKeyActionItem;
            EditActionItem(item);
        }

        /// <summary>
        /// A null actionItem makes this an add. An edit removes the old item and appends the
        /// dialog's result, and the sort in UpdateUi puts it back in place. The current group name
        /// is passed so new items default into the open tab.
        /// </summary>
        private void EditActionItem(PowerKeyActionItem actionItem)
        {
            var wd = new PowerKeyActionEditWindow(actionItem, CurrentPowerKey, _dataService, GetCurrGroupName())
            { Owner = this };
            var ret = wd.ShowDialog();
            if (ret != true) return;
            if (actionItem != null)
            {
                CurrentPowerKey.KeyActions.Remove(actionItem);
            }

            CurrentPowerKey.KeyActions.Add(wd.Result);
            Save();
            UpdateUi();
        }

        private void BtnDeleteActionItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The confirmation comes first, so cancelling leaves the list untouched.
            if (!AppHelper.Confirm("您确认要删除么？删除后将不可恢复！")) return;
            var item = (sender as Button).Tag as PowerKeyActionItem;
            CurrentPowerKey.KeyActions.Remove(item);
            Save();
            UpdateUi();
        }

        private void MenuDelete_OnClick(object sender, RoutedEventArgs e)
        {
            if (LvActions.SelectedItems.Count == 0)
            {
                AppHelper.ShowWarning("请选择要操作的条目。");
                return;
            }

            if (CurrentPowerKey == null)
            {
                AppHelper.ShowWarning("请选择要操作的条目。");
                return;
            }

            if (!AppHelper.Confirm($"您确认要删除 {LvActions.SelectedItems.Count} 个条目么？\n删除后将无法恢复。")) return;
            // Items are removed from the key's action list, not from the selection being iterated.
            foreach (PowerKeyActionItem item in LvActions.SelectedItems.Cast<PowerKeyActionItem>())
            {
                CurrentPowerKey.KeyActions.Remove(item);
            }

            Save();
            UpdateUi();
        }


        private void BtnAddAction_OnClick(object sender, RoutedEventArgs e)
        {
            if (CurrentPowerKey == null)
            {
                AppHelper.ShowWarning("请先选择引导键。");
                return;
            }

            // New actions are created in the currently shown group; a null current key was
            // rejected above.
            var wd = new PowerKeyActionEditWindow(null, CurrentPowerKey, _dataService, GetCurrGroupName())
            { Owner = this };
            var ret = wd.ShowDialog();
            if (ret != true) return;
            CurrentPowerKey.KeyActions.Add(wd.Result);
            Save();
            UpdateUi();
        }

        #endregion

        #region Key

        private void BtnAddPowerKey_OnClick(object sender, RoutedEventArgs e)
        {
            var addWindow = new AddNewPowerKeyWindow { Owner = this };
            var ret = addWindow.ShowDialog();
            if (ret != true) return;
            var key = addWindow.Hotkey.Key;
            // A new key starts enabled, with its original function kept and no actions, and is
            // selected right away. A code that already exists only produces a warning.
            if (!_powerKeys.ContainsKey((int)key))
            {
                var powerKey = new PowerKey();
                powerKey.Key = (int)key;
                powerKey.KeepOriginKeyFunc = true;
                powerKey.Id = Guid.NewGuid();
                powerKey.IsEnabled = true;
                powerKey.KeyActions = new List<PowerKeyActionItem>();
                _powerKeys.Add((int)key, powerKey);
                UpdateKeyList(key);
                Save();
                return;
            }

            AppHelper.ShowWarning("已经添加了此键。", true);
        }

        private void ChkEnablePowerKey_OnClick(object sender, RoutedEventArgs e)
        {
            if (CurrentPowerKey == null) return;
            // An indeterminate checkbox counts as unchecked.
            CurrentPowerKey.IsEnabled = ChkEnable.IsChecked == true;
            Save();
        }

        private void ChkEnableDefaultAction_OnClick(object sender, RoutedEventArgs e)
        {
            if (CurrentPowerKey == null) return;
            CurrentPowerKey.KeepOriginKeyFunc = ChkEnableDefaultAction.IsChecked == true;
            Save();
        }

        private void BtnDeletePowerKey_OnClick(object sender, RoutedEventArgs e)
        {
            var key = SelectedKeyCode;
            if (key == null)
            {
                AppHelper.ShowWarning("没有可以删除的引导键。");
                return;
            }

            // Deletion is refused while the enable box is checked, so a key has to be disabled
            // first.
            if (ChkEnable.IsChecked == true)
            {
                AppHelper.ShowWarning("为避免误操作，请先取消“启用此引导键”。", true);
                return;
            }

            if (!AppHelper.Confirm("您确认要删除引导键及所有关联的操作按键设置么？删除后将无法恢复。")) return;
            _powerKeys.Remove(key.Value);
            Save();

            // With no key argument, the list falls back to the first enabled key, or to the first
            // item.
            UpdateKeyList();
        }

        private void BtnChangePowerKey_OnClick(object sender, RoutedEventArgs e)
        {
            if (CbPowerKeys.SelectedItem == null)
            {
                AppHelper.ShowWarning("请选择要更改的引导键。");
                return;
            }

            var addWindow = new AddNewPowerKeyWindow { Owner = this };
            var ret = addWindow.ShowDialog();
            if (ret != true) return;
            var key = addWindow.Hotkey.Key;
            // Changing the key moves the same PowerKey object, with its Id, actions and enabled
            // state, under the new code. PowerKey.Key is updated as well, so the dictionary key
            // and the stored key stay equal. A target code that already exists is rejected with a
            // warning.
            if (!_powerKeys.ContainsKey((int)key))
            {
                var select = (KeyItem)CbPowerKeys.SelectedItem;
                var existKey = _powerKeys[select.Key];
                _powerKeys.Remove(select.Key);
                existKey.Key = (int)key;
                _powerKeys.Add((int)key, existKey);
                UpdateKeyList(key);
                Save();
                return;
            }

            AppHelper.ShowWarning("已经添加了此键。", true);
        }

        #endregion

        #region 分组

        /// <summary>
        /// Maps both the "all" tab and the "not grouped" tab to an empty group name, so new items
        /// get a real group only when a named tab is open.
        /// </summary>
        private string GetCurrGroupName()
        {
            if (GroupTab.SelectedItem != null)
            {
                var group = GroupTab.SelectedItem as GroupItem;
                if (group != null && group.Group != "__all_items")
                {
                    if (group.Group == "__not_grouped")
                        return "";
                    return group.Group;
                }
            }

            return "";
        }


        private void UpdateGroups()
        {
            var actionItems = CurrentPowerKey?.KeyActions;
            if (actionItems == null)
            {
                Groups.Clear();
                return;
            }

            // Tabs are the distinct non-empty group names sorted alphabetically, with the "all"
            // and "not grouped" tabs put in front.
            var groups = actionItems.Select(x => x.Group).Distinct().Where(x => !string.IsNullOrEmpty(x)).OrderBy(x => x)
                .Select(g => new GroupItem { Group = g, Title = g }).ToList();
            groups.Insert(0, new GroupItem { Group = "__all_items", Title = "*所有*" });
            groups.Insert(1, new GroupItem { Group = "__not_grouped", Title = "*未分组*" });
            // The "add to group" menu is rebuilt alongside the tabs. It has one entry per tab
            // except "all"; "not grouped" is tagged with an empty string so choosing it clears the
            // group. A final entry creates a new group.
            MenuAddToGroup.Items.Clear();

            foreach (var group in groups)
            {
                if (group.Group == "__all_items")
                    continue;
                var menuItem = AppHelper.AddMenuItem(MenuAddToGroup.Items, group.Title, null, "", MenuChangeToGroup);
                menuItem.Tag = group.Group == "__not_grouped" ? string.Empty : group.Group;
            }

            AppHelper.AddMenuItem(MenuAddToGroup.Items, "新分组...", "添加到一个新的分组", "", MenuAddToGroup_OnClick);
            // Groups.Reset replaces the GroupItem instances, so the previous selection is found
            // again by group name. When that group no longer exists, the "all" tab at index 0 is
            // selected.
            var currSelected = GroupTab.SelectedItem as GroupItem;
            Groups.Reset(groups);

            if (currSelected != null)
            {
                var selctedItem = groups.FirstOrDefault(x => x.Group == currSelected.Group);
                if (selctedItem != null)
                    GroupTab.SelectedItem = selctedItem;
            }

            if (GroupTab.SelectedItem == null)
            {
                GroupTab.SelectedIndex = 0;
            }
        }


        private void MenuAddToGroup_OnClick(object sender, RoutedEventArgs e)
        {
            string group;
            if (LvActions.SelectedItems.Count == 0)
            {
                AppHelper.ShowWarning("请选中要修改分组的条目。");
                return;
            }

            var wd = new UserInputWindow("text", "请输入分组名称", "", "");
            var ret = wd.ShowDialog();
            if (ret != true) return;
            // Every selected action receives the entered text as its group. UpdateGroups then runs
            // so the new name gets its own tab and menu entry.
            group = wd.TextValue;
            foreach (var o in LvActions.SelectedItems)
            {
                var item = o as PowerKeyActionItem;
                item.Group = group;
            }

            RefreshActionList();
            Save();
            UpdateGroups();
        }

        private void MenuChangeToGroup(object sender, RoutedEventArgs e)
        {
            if (LvActions.SelectedItems.Count == 0)
            {
                AppHelper.ShowWarning("请选中要修改分组的条目。");
                return;
            }

            // The menu item's Tag holds the target group name, and an empty string ungroups. The
            // tabs are not rebuilt here, so a group emptied by this move keeps its tab until
            // UpdateGroups runs again.
            var group = (sender as MenuItem).Tag as string;
            var enumerator = LvActions.SelectedItems.GetEnumerator();

            while (enumerator.MoveNext())
            {
                (enumerator.Current as PowerKeyActionItem).Group = group;
            }

            RefreshActionList();
            Save();
        }


        private void GroupTab_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshActionList();
        }

        #endregion

        #region 分享

        private void MenuShare_OnClick(object sender, RoutedEventArgs e)
        {
            if (LvActions.SelectedItems.Count == 0 || CurrentPowerKey == null)
            {
                AppHelper.ShowWarning("请选择要操作的条目。");
                return;
            }

            // A share package needs at least two selected actions; they are passed along with the
            // current key and group name.
            if (LvActions.SelectedItems.Count < 2)
            {
                AppHelper.ShowWarning("每个配置包需要至少包含2个组合按键操作。\n请使用Ctrl+点击的方式选择多个相关条目后再分享。", true);
                return;
            }

            var actions = LvActions.SelectedItems.Cast<PowerKeyActionItem>().ToList();
            var win = new SharePowerKeyWindow(CurrentPowerKey, actions, GetCurrGroupName())
            {
                Owner = this
            };
            win.ShowDialog();
        }

        #endregion

        /// <summary>
        /// The handler is async void, so the surrounding try/catch is what turns any failure,
        /// including a download error, into a warning.
        /// </summary>
        private async void BtnInstallSharedPowerKey_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var url = ClipboardHelper.TryGetClipboardText();
                var urlPrefix = "https://powerkeys.example/share/powerkeys/package?id=";
                var id = "";
                // Clipboard text must start with the package URL prefix; otherwise a message is
                // shown and the share page is opened.
                if (string.IsNullOrEmpty(url) || !url.StartsWith(urlPrefix))
                {
                    MessageBox.Show(@"剪贴板中没有扩展热键网址数据，请复制扩展热键网址后再点击此按钮。");
                    AppHelper.TryOpenUrlOrFile("https://powerkeys.example/share/powerkeys");
                    return;
                }

                // The id is a fixed-length slice taken right after the prefix, as long as the GUID
                // template string. Shorter text makes Substring throw, which the catch reports.
                id = url.Substring(urlPrefix.Length, "00000000-0000-0000-0000-000000000000".Length);
                if (!Guid.TryParse(id, out var gd))
                {
                    AppHelper.ShowWarning(id + " 不是合法的扩展热键分享包ID。", true);
                    return;
                }

                // ConfigureAwait(true) keeps the continuation on the UI thread, which the dialog
                // and control updates below need.
                var ret = await WebConnector.DownloadPowerKey(gd).ConfigureAwait(true);
                if (!ret.IsSuccess)
                {
                    AppHelper.ShowWarning(ret.Message, true);
                    return;
                }

                var data = ret.Data;
                var win = new InstallPowerKeyWindow(_powerKeys, data)
                {
                    Owner = this
                };
                var result = win.ShowDialog();
                if (result != true) return;
                // When the chosen key already exists, the imported actions are appended to it.
                // Only the current view and the groups are refreshed, and the key selection does
                // not change.
                if (_powerKeys.ContainsKey(win.Key))
                {
                    var existKey = _powerKeys[win.Key];
                    foreach (var item in win.Actions)
                    {
                        existKey.KeyActions.Add(item);
                    }

                    RefreshActionList();
                    Save();
                    UpdateGroups();
                }
                else
                {
                    // A new key is created enabled. It takes the package's keep-original setting
                    // only when it is installed under the package's own key code; otherwise that
                    // setting is true.
                    _powerKeys.Add(win.Key,
                        new PowerKey
                        {
                            Key = win.Key,
                            KeepOriginKeyFunc = win.Key == data.Key ? data.KeepOriginKeyFunc : true,
                            Id = Guid.NewGuid(),
                            IsEnabled = true,
                            KeyActions = win.Actions
                        });
                    UpdateKeyList((VirtualKeyCode)win.Key);
                    Save();
                }

                // The count reported is the number of actions returned by the install dialog.
                AppHelper.ShowInformation($"共导入了 {win.Actions.Count} 个按键组合。");
            }
            catch (Exception ex)
            {
                AppHelper.ShowWarning(ex.GetMessageWithInner());
            }
        }
    }
}
