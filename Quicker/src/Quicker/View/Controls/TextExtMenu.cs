using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Quicker.View.Controls
{
    /// <summary>
    /// A small button opening Menu: extra ways to get a text (a file or folder path picked in a
    /// dialog), raised as ValueSelected. Hosts add their own items to Menu.
    /// </summary>
    public class TextExtMenu : UserControl
    {
        public TextExtMenu()
        {
            var button = new Button { Content = "▾", ToolTip = "更多", Padding = new Thickness(4, 0, 4, 0) };
            button.Click += (s, e) =>
            {
                Menu.PlacementTarget = button;
                Menu.IsOpen = true;
            };
            Content = button;
            AddValueItem("选择文件路径...", () =>
            {
                var dialog = new OpenFileDialog();
                return dialog.ShowDialog() == true ? dialog.FileName : null;
            });
            AddValueItem("选择文件夹路径...", () =>
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
                }
            });
        }

        public ContextMenu Menu { get; } = new ContextMenu();

        public event EventHandler<TextSelectedEventArgs> ValueSelected;

        private void AddValueItem(string header, Func<string> pick)
        {
            var item = new MenuItem { Header = header };
            item.Click += (s, e) =>
            {
                string value = pick();
                if (value != null) ValueSelected?.Invoke(this, new TextSelectedEventArgs { Value = value });
            };
            Menu.Items.Add(item);
        }
    }

    public class TextSelectedEventArgs : EventArgs
    {
        public string Value { get; set; }
    }
}
