using System.Windows;
using Quicker.Utilities;
using Quicker.View.Hotkeys;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// Picks a leader key; Hotkey holds it after the dialog is confirmed.
    /// </summary>
    public partial class AddNewPowerKeyWindow : Window
    {
        public AddNewPowerKeyWindow()
        {
            InitializeComponent();
        }

        public Hotkey Hotkey { get; private set; }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            if (KeyEditor.Hotkey == null)
            {
                AppHelper.ShowWarning("请按下要作为引导键的按键。");
                return;
            }

            Hotkey = KeyEditor.Hotkey;
            DialogResult = true;
        }
    }
}
