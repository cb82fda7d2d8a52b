using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Quicker.Domain.Entities;
using Quicker.View.X;

namespace Quicker.View
{
    /// <summary>
    /// Chooses a program: one of the running programs with a window, or (when allowBrowse) any
    /// file picked with "浏览...". SelectedFile holds the choice once the dialog returns true.
    /// </summary>
    public class AppSelectorWindow : Window
    {
        private readonly ListBox _list = new ListBox { DisplayMemberPath = nameof(WinAppItem.FullPath) };

        public AppSelectorWindow(bool allowBrowse)
        {
            Title = "选择程序";
            Width = 520;
            Height = 420;
            _list.ItemsSource = GetRunningApps();
            _list.MouseDoubleClick += (s, e) =>
            {
                if (Accept()) DialogResult = true;
            };
            var body = new DockPanel();
            if (allowBrowse)
            {
                var browse = new Button { Content = "浏览...", HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 0, 6) };
                browse.Click += (s, e) => Browse();
                DockPanel.SetDock(browse, Dock.Top);
                body.Children.Add(browse);
            }
            body.Children.Add(_list);
            XActionUiHelper.SetDialogContent(this, body, Accept);
        }

        public WinAppItem SelectedFile { get; private set; }

        private bool Accept()
        {
            SelectedFile = _list.SelectedItem as WinAppItem;
            return SelectedFile != null;
        }

        private void Browse()
        {
            var dialog = new OpenFileDialog { Filter = "程序|*.exe|所有文件|*.*" };
            if (dialog.ShowDialog(this) == true)
            {
                SelectedFile = new WinAppItem { FullPath = dialog.FileName };
                DialogResult = true;
            }
        }

        private static List<WinAppItem> GetRunningApps()
        {
            var paths = new List<string>();
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.MainWindowHandle != IntPtr.Zero) paths.Add(process.MainModule.FileName);
                }
                catch (Exception)
                {
                    // Programs of other users or elevated ones don't give their path.
                }
            }

            return paths.Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase)
                .Select(p => new WinAppItem { FullPath = p })
                .ToList();
        }
    }
}
