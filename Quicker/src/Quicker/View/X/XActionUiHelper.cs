using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Quicker.Domain.Actions.X;
using Quicker.Domain.Actions.X.Storage;
using Quicker.Utilities;

namespace Quicker.View.X
{
    public static class XActionUiHelper
    {
        /// <summary>
        /// Asks for the key and description of a new variable of the type (prefilled with name and
        /// desc), adds it to the variables and returns it; null when cancelled.
        /// </summary>
        public static ActionVariable CreateVariable(Window owner, ObservableCollection<ActionVariable> variables,
            VarType type, string name = null, string desc = null)
        {
            var txtKey = new TextBox { Text = name ?? "", Margin = new Thickness(0, 2, 0, 8) };
            var txtDesc = new TextBox { Text = desc ?? "", Margin = new Thickness(0, 2, 0, 8) };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = $"变量名（类型：{type}）" });
            panel.Children.Add(txtKey);
            panel.Children.Add(new TextBlock { Text = "说明" });
            panel.Children.Add(txtDesc);
            var window = new Window { Title = "创建新变量", Width = 320, SizeToContent = SizeToContent.Height, Owner = owner };
            SetDialogContent(window, panel, () =>
            {
                string key = txtKey.Text.Trim();
                if (key.Length == 0 || variables.Any(x => x.Key == key))
                {
                    AppHelper.ShowWarning(key.Length == 0 ? "请输入变量名。" : $"变量“{key}”已存在。");
                    return false;
                }
                return true;
            });
            txtKey.Loaded += (s, e) => txtKey.Focus();
            if (window.ShowDialog() != true)
            {
                return null;
            }

            var variable = new ActionVariable { Key = txtKey.Text.Trim(), Type = type, Desc = txtDesc.Text };
            variables.Add(variable);
            return variable;
        }

        /// <summary>
        /// Makes the body the window's content above OK and Cancel buttons; OK closes the dialog
        /// with true once accept (if given) allows it.
        /// </summary>
        internal static void SetDialogContent(Window window, UIElement body, Func<bool> accept = null)
        {
            var ok = new Button { Content = "确定", IsDefault = true, Width = 80, Margin = new Thickness(4) };
            var cancel = new Button { Content = "取消", IsCancel = true, Width = 80, Margin = new Thickness(4) };
            ok.Click += (s, e) =>
            {
                if (accept == null || accept()) window.DialogResult = true;
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var dock = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            dock.Children.Add(buttons);
            dock.Children.Add(body);
            window.Content = dock;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;
        }
    }
}
