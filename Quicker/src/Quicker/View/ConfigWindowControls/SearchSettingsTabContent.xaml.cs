/*
 * Keeps an editable list of search-type quick-run entries shown in a list view. SetData loads
 * entries from the user settings, the add, edit and delete buttons change that same collection,
 * and SaveData copies it back. An edit removes the old entry and adds a new one built from the
 * dialog's values.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Quicker.Common.Entities;
using Quicker.Domain.Extensions;
using Quicker.Public.Extensions;
using Quicker.Utilities._3rd;

namespace Quicker.View.ConfigWindowControls
{
    public partial class SearchSettingsTabContent : UserControl
    {
        private SmartCollection<QuickRunItem> _items;

        public SearchSettingsTabContent()
        {
            _items = new SmartCollection<QuickRunItem>();
            InitializeComponent();
            // The list view is bound once to this collection instance, so every later change must
            // go through Items rather than by replacing it.
            LvCmdList.ItemsSource = Items;
        }

        public SmartCollection<QuickRunItem> Items
        {
            get => _items;
            private set => _items = value;
        }

        public bool SaveData(UserSettings userSettings)
        {
            // ToList stores a separate copy, so later edits here do not change the saved list; the
            // result is always true.
            userSettings.QuickRunItems = Items.ToList();
            return true;
        }

        public void SetData(UserSettings userSettings)
        {
            // When the settings hold no entries, the list already shown is kept rather than
            // cleared.
            if (!userSettings.QuickRunItems.HasData())
                return;
            Items.Reset(userSettings.QuickRunItems);
        }

        private void BtnNewCmd_OnClick(object sender, RoutedEventArgs e)
        {
            var editWindow = new QuickRunItemEditWindow();
            editWindow.Owner = Window.GetWindow(this);
            // ShowDialog returns a nullable bool, and only true adds an entry; a cancelled or
            // closed dialog leaves the list as it is.
            var res = editWindow.ShowDialog();
            if (res == true)
            {
                Items.Add(new QuickRunItem
                {
                    ActionType = Common.QuickActions.QuickActionType.搜索,
                    CmdText = editWindow.CmdText,
                    Data = editWindow.ActionIdOrName
                });
            }
        }

        private void BtnEdit_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The button's Tag carries the entry of its own row.
            var item = btn.Tag as QuickRunItem;


            var editWindow = new QuickRunItemEditWindow();
            editWindow.Owner = Window.GetWindow(this);
            editWindow.ActionIdOrName = item.Data;
            editWindow.CmdText = item.CmdText;
            var res = editWindow.ShowDialog();
            if (res == true)
            {
                // The replacement entry always gets the search action type, whatever type the old
                // entry had.
                Items.Remove(item);
                Items.Add(new QuickRunItem
                {
                    ActionType = Common.QuickActions.QuickActionType.搜索,
                    CmdText = editWindow.CmdText,
                    Data = editWindow.ActionIdOrName
                });
            }
        }

        private void BtnDelete_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var item = btn.Tag as QuickRunItem;
            Items.Remove(item);
        }
    }
}
