/*
 * Wraps a list box of executables, passing through its items source and selected index, and
 * re-raising its selection changes as an event that carries the selected ExeInfo. SelectExe picks
 * an item by its Exe string and falls back to the first item.
 */
namespace Quicker.View.Controls
{
    using System;
    using System.Collections;
    using System.Windows.Controls;

    /// <summary>
    ///     ExeListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ExeListControl
    {
        public event EventHandler<ExeListEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => LbExeList.ItemsSource;
            set => LbExeList.ItemsSource = value;
        }

        public ExeListControl()
        {
            InitializeComponent();
        }

        private void LbExeList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Exe is null when nothing is selected or the item is not an ExeInfo; the sender is
            // the inner list box.
            this.SelectionChanged?.Invoke(sender, new ExeListEventArgs {Exe = LbExeList.SelectedItem as ExeInfo});
        }

        public ListBox InnerListBox => LbExeList;

        public int SelectedIndex
        {
            get => LbExeList.SelectedIndex;
            set => LbExeList.SelectedIndex = value;
        }

        public void SelectExe(string exe)
        {
            foreach (var item in LbExeList.Items)
            {
                // A null exe matches the first item that is not an ExeInfo or has a null Exe.
                if (string.Equals(exe, (item as ExeInfo)?.Exe, StringComparison.InvariantCulture))
                {
                    LbExeList.SelectedItem = item;
                    // The first match wins, and returning here skips the fallback.
                    return;
                }
            }

            //选中第一个
            if (LbExeList.Items.Count > 0)
            {
                // No match was found, so the first item is chosen; an empty list leaves the
                // selection unchanged.
                LbExeList.SelectedIndex = 0;
            }
        }
    }
}
