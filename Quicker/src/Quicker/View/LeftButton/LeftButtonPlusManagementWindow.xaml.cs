/*
 * Edits a list of key-to-action bindings, each keyed by a secondary virtual key code and shown
 * sorted by that key. The list is filled from the service's current actions on load and edited one
 * item at a time through a form. The caller reads the outcome through GetResultActions and
 * IsLeftButtonPlusEnabled after Save or Cancel sets WindowResult. _currentSelectedItem links list
 * and form: SaveCurrentKeyAction writes the form into it before each selection change, and
 * UpdateKeyActionForm refills the form from it afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Quicker.Common.QuickActions;
using Quicker.Domain;
using Quicker.Domain.Services;
using Quicker.Utilities;
using Quicker.Utilities._3rd;
using WindowsInput.Native;

namespace Quicker.View.LeftButton
{
    /// <summary>
    /// LeftButtonPlusManagementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LeftButtonPlusManagementWindow
    {
        private SmartCollection<PowerKeyActionItem> _actionItems;
        private ListCollectionView _collectionView;
        private PowerKeyActionItem _currentSelectedItem;

        /// <summary>
        /// Stays null when the window is closed by any route other than the Save or Cancel buttons.
        /// </summary>
        public bool? WindowResult { get; private set; }

        public LeftButtonPlusManagementWindow()
        {
            _actionItems = new SmartCollection<PowerKeyActionItem>();
            InitializeComponent();
            Loaded += OnLoaded;
            // Must follow InitializeComponent, because CreateBinding sets properties on named
            // controls that exist only after it.
            CreateBinding();
        }

        private void CreateBinding()
        {
            _collectionView = new ListCollectionView(_actionItems);
            // Because of this sort, a newly added key appears at its key-order position rather
            // than at the end.
            _collectionView.SortDescriptions.Add(new SortDescription(nameof(PowerKeyActionItem.SecondaryKey), ListSortDirection.Ascending));
            LvActions.ItemsSource = _collectionView;

            if (AppState.DataService.IsProNow)
            {
                PnlVersionTip.Visibility = Visibility.Collapsed;
                MainGrid.IsEnabled = true;
            }
            else
            {
                PnlVersionTip.Visibility = Visibility.Visible;
                MainGrid.IsEnabled = false;

                PnlNoItemSelected.Visibility = Visibility.Collapsed;
                PanelKeySettings.Visibility = Visibility.Collapsed;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _actionItems.Reset(LeftButtonPlusService.GetDefaultActions().Clone());
            ChkEnableLeftButtonPlus.IsChecked = Domain.AppState.DataService.Settings.EnableLeftButtonPlus;
            // Without pro status the form is never filled, and the disabled grid blocks all
            // editing.
            if (AppState.DataService.IsProNow)
            {
                UpdateKeyActionForm();
            }
        }

        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            // Writes the still-open form into the selected item first, so edits made since the
            // last selection change are kept.
            SaveCurrentKeyAction();
            WindowResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = false;
            Close();
        }

        public IList<PowerKeyActionItem> GetResultActions()
        {
            // Returns a new list, so later changes to the collection do not show up in it.
            return _actionItems.ToList();
        }

        public bool IsLeftButtonPlusEnabled => ChkEnableLeftButtonPlus.IsChecked == true;


        private void LvActions_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Order matters: the form is saved into the previously selected item before
            // _currentSelectedItem moves to the new selection.
            SaveCurrentKeyAction();
            _currentSelectedItem = LvActions.SelectedItem as PowerKeyActionItem;
            UpdateKeyActionForm();
        }

        private void UpdateKeyActionForm()
        {
            if (_currentSelectedItem == null)
            {
                PanelKeySettings.Visibility = Visibility.Hidden;
                PnlNoItemSelected.Visibility = Visibility.Visible;
                return;
            }
            PanelKeySettings.Visibility = Visibility.Visible;
            // SecondaryKey is read with .Value, so every listed item needs a key; BtnAddKey sets
            // one from the captured key code.
            LblKey.Text = KeyboardHelper.GetKeyName((VirtualKeyCode)_currentSelectedItem.SecondaryKey.Value);
            ChkEnable.IsChecked = !_currentSelectedItem.IsDisabled;
            QuickActionEditor.SetData(_currentSelectedItem);
            // The long-press action is edited on a separate temporary item, and
            // SaveCurrentKeyAction copies its ActionType and Data back.
            QuickActionEditorForLongPress.SetData(_currentSelectedItem.CreateLongPressTempItem());

            TxtLongPressNotification.Text = _currentSelectedItem.LongPressNotification;
            PnlNoItemSelected.Visibility = Visibility.Collapsed;

            // For example, an item whose key matches a predefined action but which has a
            // BindingProcessName gets no restore button.
            if (LeftButtonPlusService.GetSystemPreDefinedActions().Any(x=>x.SecondaryKey == _currentSelectedItem.SecondaryKey) &&
                string.IsNullOrEmpty(_currentSelectedItem.BindingProcessName))
            {
                BtnRestoreItemDefault.Visibility = Visibility.Visible;
            }
            else
            {
                BtnRestoreItemDefault.Visibility = Visibility.Collapsed;
            }
        }

        private void SaveCurrentKeyAction()
        {
            if (_currentSelectedItem == null) return;
            QuickActionEditor.SaveData(_currentSelectedItem);
            var tempItem = new TempQuickActionItem();
            QuickActionEditorForLongPress.SaveData(tempItem);
            _currentSelectedItem.LongPressActionType = tempItem.ActionType;
            _currentSelectedItem.LongPressData = tempItem.Data;
            _currentSelectedItem.LongPressNotification = TxtLongPressNotification.Text;
            // Only an explicit false disables the item; a null checkbox state counts as enabled.
            _currentSelectedItem.IsDisabled = ChkEnable.IsChecked == false;
            // Reapplies the sort and redraws rows after the edited fields change.
            _collectionView.Refresh();
        }

        private void BtnSaveCurrentAction_OnClick(object sender, RoutedEventArgs e)
        {
            SaveCurrentKeyAction();
            // Clearing the selection raises SelectionChanged, which saves again harmlessly and
            // then shows the no-selection panel.
            LvActions.SelectedItem = null;
        }

        private void BtnRestoreDefault_OnClick(object sender, RoutedEventArgs e)
        {
            if (!AppHelper.Confirm("您确认要还原系统默认设置么？", MessageBoxImage.Question))
            {
                return;
            }

            // Clearing first lets SelectionChanged save and release the old item before the whole
            // list is replaced.
            LvActions.SelectedItem = null;

            this._actionItems.Reset(LeftButtonPlusService.GetSystemPreDefinedActions().Clone());

            _collectionView.Refresh();
        }

        private void BtnRestoreItemDefault_OnClick(object sender, RoutedEventArgs e)
        {
            var item = _currentSelectedItem;
            // With no selection, item?.SecondaryKey is null, so no predefined action matches and
            // the method returns.
            var preDefined = LeftButtonPlusService.GetSystemPreDefinedActions().FirstOrDefault(x => x.SecondaryKey == item?.SecondaryKey);
            if (preDefined == null) return;
            if (!AppHelper.Confirm("您确认要还原此项的系统默认设置么？", MessageBoxImage.Question)) return;

            // The form's edits are dropped: the item is replaced before a selection change could
            // save them into it, and selecting the default fills the form again.
            _currentSelectedItem = null;
            _actionItems[_actionItems.IndexOf(item)] = preDefined;
            LvActions.SelectedItem = preDefined;
        }

        private void BtnAddKey_OnClick(object sender, RoutedEventArgs e)
        {
            // Either a missing Hotkey or a missing key counts as no input.
            var keycode = KeyEditor?.Hotkey?.Key;
            if (keycode == null)
            {
                AppHelper.ShowWarning("请输入要添加的键。", false);
                return;
            }

            // The left button itself cannot be bound as a secondary key, so the input is cleared.
            if (keycode == VirtualKeyCode.LBUTTON)
            {
                KeyEditor.Hotkey = null;
                AppHelper.ShowWarning("不支持此键。", false);
                return;
            }

            // Each key may appear once; the captured key is compared as an int against every
            // existing SecondaryKey.
            if (_actionItems.Any(x => x.SecondaryKey == (int)keycode))
            {
                KeyEditor.Hotkey = null;
                AppHelper.ShowWarning("已经添加了此键，不能再次添加。", true);
                return;
            }

            var item = new PowerKeyActionItem
            {
                SecondaryKey = (int)keycode
            };

            _actionItems.Add(item);

            // Selecting the new item raises SelectionChanged, which saves the previous item and
            // loads the blank new one into the form.
            AppHelper.RunOnUiThread(false, () =>
            {
                LvActions.SelectedItem = item;
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        private void BtnDelete_OnClick(object sender, RoutedEventArgs e)
        {
            if (LvActions.SelectedItem == null)
            {
                AppHelper.ShowWarning("请选择要删除按键。", false);
                return;
            }
            if(!AppHelper.Confirm("您确认要删除此项么？", MessageBoxImage.Question))
                return;

            // The item is removed before the selection is cleared, so the SelectionChanged that
            // follows saves the form into the removed item, not into one still listed.
            _actionItems.Remove(LvActions.SelectedItem as PowerKeyActionItem);
            LvActions.SelectedItem = null;
        }
    }
}
