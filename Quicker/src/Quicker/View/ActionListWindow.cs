using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quicker.Common;

namespace Quicker.View
{
    /// <summary>
    /// A plain window listing actions, optionally filtered by a search box; a click or Enter runs
    /// the chosen one. The search, dashboard and text float stand-ins show their actions in it.
    /// </summary>
    public class ActionListWindow : Window
    {
        private readonly IList<ActionItem> _actions;
        private readonly Action<ActionItem> _run;
        private readonly ListBox _list = new ListBox();
        private readonly TextBox _search = new TextBox();

        private ActionListWindow(string title, IList<ActionItem> actions, Action<ActionItem> run, bool withSearch, string header)
        {
            Title = title;
            Width = 360;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _actions = actions;
            _run = run;
            var panel = new DockPanel();
            if (!string.IsNullOrEmpty(header))
            {
                var text = new TextBlock { Text = header, Margin = new Thickness(6), TextWrapping = TextWrapping.Wrap };
                DockPanel.SetDock(text, Dock.Top);
                panel.Children.Add(text);
            }
            if (withSearch)
            {
                DockPanel.SetDock(_search, Dock.Top);
                _search.Margin = new Thickness(6);
                _search.TextChanged += (s, e) => Fill();
                _search.PreviewKeyDown += OnKeyDown;
                panel.Children.Add(_search);
            }
            _list.DisplayMemberPath = nameof(ActionItem.Title);
            _list.MouseDoubleClick += (s, e) => RunSelected();
            _list.PreviewKeyDown += OnKeyDown;
            panel.Children.Add(_list);
            Content = panel;
            Fill();
            Loaded += (s, e) => (withSearch ? (Control)_search : _list).Focus();
        }

        public static ActionListWindow Create(string title, IList<ActionItem> actions, Action<ActionItem> run, bool withSearch = false, string header = null)
        {
            return new ActionListWindow(title, actions, run, withSearch, header);
        }

        private void Fill()
        {
            var text = _search.Text?.Trim() ?? "";
            _list.ItemsSource = _actions.Where(a => text.Length == 0
                || (a.Title ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            _list.SelectedIndex = 0;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RunSelected();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void RunSelected()
        {
            if (_list.SelectedItem is ActionItem action)
            {
                _run(action);
            }
        }
    }
}
