using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Quicker.Common.Entities;
using Quicker.Domain;
using Quicker.Domain.Services;
using Quicker.Settings.Code;

namespace Quicker.View.Settings
{
    /// <summary>
    /// The settings window: one tab per page. The data service's settings are loaded into every
    /// page once; OK saves the pages in order (see SettingsSaver) and closes the window.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private static SettingsWindow _current;
        private readonly DataService _dataService;

        public SettingsWindow(DataService dataService)
        {
            _dataService = dataService;
            InitializeComponent();
            var settings = dataService.Settings;
            PageBasicInfo.SetData(settings);
            PageShowPopup.SetData(settings);
            PageCircleMenu.SetData(settings);
            PageContextMenu.SetData(settings);
            PageSearch.SetData(settings);
            PageBlockList.SetData(settings);
            PageKeyTrigger.SetData(settings);
            PagePanelWindow.SetData(settings);

            // The basic page and the panel window page show the same four flags: keep each pair
            // in step, so that the page saved last does not undo a change made on the other.
            BindTogether(PageBasicInfo.ChkShowActionNewVersionTip, PagePanelWindow.ToggleShowActionNewVersionTip);
            BindTogether(PageBasicInfo.ChkEnableCyclePaging, PagePanelWindow.ToggleEnableCyclePaging);
            BindTogether(PageBasicInfo.ChkShowNewExeSettingTips, PagePanelWindow.ToggleShowNewExeSettingTips);
            BindTogether(PageBasicInfo.ChkShowMenuWhenLeftClickEmptyButton, PagePanelWindow.ToggleShowMenuWhenLeftClickEmptyButton);
        }

        private static void BindTogether(ToggleButton source, ToggleButton target)
        {
            target.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(ToggleButton.IsChecked)) { Source = source, Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Shows the window on the page, reusing the open one.
        /// </summary>
        public static void ShowOnPage(SettingPageId page)
        {
            if (_current == null)
            {
                _current = new SettingsWindow(AppState.DataService);
                _current.Closed += (s, e) => _current = null;
            }
            _current.SelectPage(page);
            _current.Show();
            if (_current.WindowState == WindowState.Minimized)
            {
                _current.WindowState = WindowState.Normal;
            }
            _current.Activate();
        }

        private void SelectPage(SettingPageId page)
        {
            TabPages.SelectedItem = TabPages.Items.OfType<TabItem>().FirstOrDefault(x => Equals(x.Tag, page));
        }

        private void TabPages_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the lists inside the pages bubble up to here as well.
            if (e.Source != TabPages) return;
            if ((TabPages.SelectedItem as TabItem)?.Tag is SettingPageId page)
            {
                AppRunningState.LastSettingPage = page;
            }
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // The popup page saves before the circle-menu page, which checks the options it saved.
            var pages = new (SettingPageId Page, Func<UserSettings, bool> Save)[]
            {
                (SettingPageId.BasicInfo, PageBasicInfo.SaveData),
                (SettingPageId.ShowPopup, PageShowPopup.SaveData),
                (SettingPageId.CircleMenu, PageCircleMenu.SaveData),
                (SettingPageId.ContextMenu, PageContextMenu.SaveData),
                (SettingPageId.Search, PageSearch.SaveData),
                (SettingPageId.BlockList, PageBlockList.SaveData),
                (SettingPageId.KeyTrigger, PageKeyTrigger.SaveData),
                (SettingPageId.PanelWindow, PagePanelWindow.SaveData),
            };
            var refused = SettingsSaver.SaveAll(_dataService, AppState.Hub, this, pages.Select(x => x.Save).ToList());
            if (refused >= 0)
            {
                SelectPage(pages[refused].Page);
                return;
            }
            Close();
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
