using System;
using System.Windows.Controls;
using Quicker.Common.QuickActions;

namespace Quicker.View.Controls
{
    /// <summary>
    /// Edits a quick action: its type and its data.
    /// </summary>
    public partial class QuickActionEditor : UserControl
    {
        public QuickActionEditor()
        {
            InitializeComponent();
            CbActionType.ItemsSource = Enum.GetValues(typeof(QuickActionType));
            CbActionType.SelectedIndex = 0;
        }

        public void SetData(TempQuickActionItem item)
        {
            CbActionType.SelectedItem = item.ActionType;
            TxtData.Text = item.Data;
        }

        public void SaveData(TempQuickActionItem item)
        {
            item.ActionType = CbActionType.SelectedItem is QuickActionType type ? type : default;
            item.Data = TxtData.Text;
        }

        private void CbActionType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (CbActionType.SelectedItem as QuickActionType?)
            {
                case QuickActionType.发送按键:
                    TxtData.ToolTip = "要发送的按键：修饰键|虚拟键码（Alt=1，Ctrl=2，Shift=4，Win=8），例如 2|67 为 Ctrl+C";
                    break;
                case QuickActionType.打开:
                    TxtData.ToolTip = "要打开的网址或文件";
                    break;
                default:
                    TxtData.ToolTip = "动作的ID或名称";
                    break;
            }
        }
    }
}
