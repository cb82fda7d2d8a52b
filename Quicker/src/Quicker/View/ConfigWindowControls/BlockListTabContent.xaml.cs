/*
 * Edits the user's list of blocked executables and the flag that disables the app over fullscreen
 * programs. SetData copies the settings into an observable collection bound to the list box, the
 * handlers add or remove entries, and SaveData writes both values back. Entries can be added three
 * ways: from a context menu of running windowed processes, from a file dialog, or by dragging from
 * a button onto a window. Names already in the list are skipped, compared case-insensitively by
 * file name; for the process menu this check happens when the menu is built.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Quicker.Common.Entities;
using Quicker.Utilities;
using Quicker.Utilities.Win32;
using log4net;
using CheckBox = System.Windows.Controls.CheckBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Quicker.View.ConfigWindowControls
{
    /// <summary>
    /// Interaction logic for BlockListTabContent.xaml
    /// </summary>
    public partial class BlockListTabContent : UserControl
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The list box is bound to this instance in the constructor, so entries must be changed in
        /// place with Add and Remove to show up in the UI.
        /// </summary>
        private ObservableCollection<SpecialExeItem> _specialExeList 
            = new ObservableCollection<SpecialExeItem>();

        public BlockListTabContent()
        {
            InitializeComponent();
            LbSpecialExeList.ItemsSource = SpecialExeList;
        }

        private ObservableCollection<SpecialExeItem> SpecialExeList
        {
            get => _specialExeList;
            set => _specialExeList = value;
        }

        public void SetData(UserSettings UserSettings)
        {
            // Entries are appended, not replaced, so this is meant for a freshly built control. A
            // null list leaves the collection as it is.
            if (UserSettings.SpecialExeList != null)
            {
                foreach(var item in UserSettings.SpecialExeList)
                {
                    SpecialExeList.Add(item);
                }
            }
            ChkDisableOnFullscreenApp.IsChecked = UserSettings.DisableOnFullscreenApp;
        }

        public bool SaveData(UserSettings UserSettings)
        {
            // IsChecked is a nullable bool, so an unset checkbox is saved as false.
            UserSettings.DisableOnFullscreenApp = ChkDisableOnFullscreenApp.IsChecked == true;

            // Saves a snapshot copy, so later edits in the control do not reach the settings until
            // SaveData runs again.
            UserSettings.SpecialExeList = SpecialExeList.ToList();

            return true;
        }

        private void BtnAddExtraExe_OnClick(object sender, RoutedEventArgs e)
        {
            //添加活动窗口

            if (BtnAddExtraExe.ContextMenu != null)
            {
                // A second click while the menu is open closes it instead of rebuilding it.
                if (BtnAddExtraExe.ContextMenu.IsOpen)
                {
                    BtnAddExtraExe.ContextMenu.IsOpen = false;
                    return;
                }
            }

            var wins = NativeMethods.GetProcessesWithWindow();
            var moduleList = new List<ProcessModule>();
            foreach (var p in wins)
            {
                if (p == null || p.Id < 10) continue;
                try
                {
                    // MainModule can throw for processes this one may not inspect; the empty catch
                    // drops those. Entries are de-duplicated by full path here, so the same file
                    // name in two folders yields two menu items.
                    if (moduleList.Any(m => m.FileName == p.MainModule.FileName)) continue;
                    moduleList.Add(p.MainModule);
                }
                catch { }
            }

            //给moduleList排序
            moduleList = moduleList.OrderBy(x => x.ModuleName).ToList();

            var items = new List<ProcessItem>();
            foreach (var module in moduleList)
            {
                // Hides programs already on the list, matched by file name only, e.g.
                // "NOTEPAD.EXE" matches a stored "notepad.exe".
                if (SpecialExeList.Any(x => x.ExeName.Equals(Path.GetFileName(module.FileName), StringComparison.OrdinalIgnoreCase))) continue;
                try
                {
                    var title = module.FileVersionInfo.FileDescription;
                    // With no file description, the title falls back to the bare module name, e.g.
                    // "notepad". It becomes the saved Description.
                    if (string.IsNullOrEmpty(title))
                    {
                        title = Path.GetFileNameWithoutExtension(module.ModuleName);
                    }

                    // Any failure here, such as icon extraction, skips just that module.
                    items.Add(new ProcessItem
                    {
                        ExePath = module.FileName,
                        ExeFileName = Path.GetFileName(module.FileName),
                        Title = title,
                        Icon = Icon.ExtractAssociatedIcon(module.FileName).IconToImageSource()
                    });
                }
                catch
                {

                }
            }

            var mContextMenu = new ContextMenu();
            mContextMenu.Style = FindResource("MenuItemStyle") as Style;

            foreach (var item in items)
            {
                var itemMenuItem = new MenuItem()
                {
                    Icon = new Image
                    {
                        Source = item.Icon
                    },
                    Header = item.ExeFileName,
                    Tag = item
                };
                mContextMenu.Items.Add(itemMenuItem);

                itemMenuItem.Click += MenuItemOnClick;
            }

            //添加手动选择
            var menuItemSelect = new MenuItem();
            menuItemSelect.Header = "从计算机选择程序...";
            // A string Tag marks this entry; MenuItemOnClick uses the Tag's type to tell it apart
            // from process entries.
            menuItemSelect.Tag = "SELECT";
            menuItemSelect.Click += MenuItemOnClick;
            mContextMenu.Items.Add(menuItemSelect);

            // The menu is rebuilt on every click and attached to the button so the next click can
            // see that it is open.
            BtnAddExtraExe.ContextMenu = mContextMenu;
            mContextMenu.IsOpen = true;
        }

        private void MenuItemOnClick(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem).Tag is string)
            {
                //手动选择程序
                var dlg = new OpenFileDialog()
                {
                    ValidateNames = false,
                    CheckFileExists = false,
                    CheckPathExists = true,
                    FileName = "",
                    DefaultExt = ".exe",
                    Filter = "可执行程序 (.exe)|*.exe|任意文件 (*.*)|*.*"
                };

                // CheckFileExists is off, so a typed name that does not exist is accepted. A
                // duplicate pick is dropped without any message.
                if (dlg.ShowDialog() == true && !SpecialExeList.Any(x => x.ExeName.Equals(Path.GetFileName(dlg.FileName), StringComparison.OrdinalIgnoreCase)))
                {
                    var path = dlg.FileName;
                    string title = path;
                    try
                    {
                        // If reading version info fails, the full path stays as the description.
                        // If it succeeds, FileDescription is used even when it is empty.
                        title = FileVersionInfo.GetVersionInfo(path).FileDescription;
                    } catch (Exception ex)
                    {
                        _logger.Info("获取文件信息失败：" + ex.Message, ex);
                    }

                    SpecialExeList.Add(new SpecialExeItem
                    {
                        ExeName = Path.GetFileName(path),
                        Description = title,
                        Icon = ""
                    });
                }
                return;
            }
            // The Tag holds the ProcessItem built when the menu was opened, so the duplicate check
            // from that moment applies.
            var processItem = (sender as MenuItem).Tag as ProcessItem;

            SpecialExeList.Add(new SpecialExeItem
            {
                ExeName = processItem.ExeFileName,
                Description = processItem.Title,
                Icon = ""
            });
        }

        private void BtnDelete_OnClick(object sender, RoutedEventArgs e)
        {
            // The delete button's Tag carries the entry of the row it belongs to.
            var item = (sender as Button).Tag as SpecialExeItem;

            SpecialExeList.Remove(item);
        }

        private void BtnSelectWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Cross;
            // Capturing the mouse makes the button receive MouseUp even when the pointer is
            // released over another program's window.
            BtnSelectWindow.CaptureMouse();
        }

        private void BtnSelectWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Cursor = Cursors.Arrow;
                // The result is an executable name compared like any other entry. Null or empty
                // means nothing usable was under the pointer.
                var exe = NativeMethods.GetHoveringExe(false);

                if (string.IsNullOrEmpty(exe))
                {
                    return;

                }

                if (SpecialExeList.Any(x=>x.ExeName.Equals(exe, StringComparison.OrdinalIgnoreCase)))
                {
                    return;
                }

                SpecialExeList.Add(new SpecialExeItem
                {
                    ExeName = exe,
                    Description = "",
                    Icon = ""
                });
                
            }
            catch (Exception ex)
            {
                // Any failure while reading the hovered program is shown as a warning rather than
                // thrown.
                AppHelper.ShowWarning("获取进程失败。" + ex.Message, false); 
            }
        }
    }
}
