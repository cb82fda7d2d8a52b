using System.Windows;
using Quicker.Utilities;

namespace Quicker.View.ConfigWindowControls
{
    /// <summary>
    /// Edits one quick-run command: its text and the action (id or name) it runs. ShowDialog
    /// returns true on OK with both filled in.
    /// </summary>
    public partial class QuickRunItemEditWindow : Window
    {
        public QuickRunItemEditWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => TxtCmdText.Focus();
        }

        public string CmdText
        {
            get => TxtCmdText.Text.Trim();
            set => TxtCmdText.Text = value ?? "";
        }

        public string ActionIdOrName
        {
            get => TxtActionIdOrName.Text.Trim();
            set => TxtActionIdOrName.Text = value ?? "";
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(CmdText) || string.IsNullOrEmpty(ActionIdOrName))
            {
                AppHelper.ShowWarning("请填写命令和动作ID或名称。");
                return;
            }
            DialogResult = true;
        }
    }
}
