/*
 * Hosts any ISettingsControl inside a window and closes it with a true DialogResult only once the
 * hosted control accepts its input.
 */
using Quicker.View.ConfigWindowControls;
using System.Windows;

namespace Quicker.View.Settings
{
    /// <summary>
    /// CommonHostWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommonHostWindow : Window
    {
        private readonly ISettingsControl _userControl;
        public CommonHostWindow(ISettingsControl userControl)
        {
            InitializeComponent();
            HostControl.Content = userControl;
            _userControl = userControl;
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {

        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // On failed validation the window stays open with DialogResult unset, so the user can
            // correct the input.
            if (!_userControl.ValidateInput())
                return;
            DialogResult = true;
        }
    }
}
