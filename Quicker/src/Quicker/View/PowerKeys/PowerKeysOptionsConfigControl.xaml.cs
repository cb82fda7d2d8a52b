using System.Globalization;
using System.Windows.Controls;
using Quicker.Common.Entities;
using Quicker.Utilities;
using Quicker.View.ConfigWindowControls;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// The power-key options, hosted by CommonHostWindow.
    /// </summary>
    public partial class PowerKeysOptionsConfigControl : UserControl, ISettingsControl
    {
        public PowerKeysOptionsConfigControl()
        {
            InitializeComponent();
        }

        public void SetData(UserSettings userSettings)
        {
            TxtTimeoutMs.Text = userSettings.PowerKeyTimeoutMs.ToString(CultureInfo.InvariantCulture);
            ChkShowTip.IsChecked = userSettings.ShowPowerKeyTip;
        }

        public bool SaveData(UserSettings userSettings)
        {
            userSettings.PowerKeyTimeoutMs = int.Parse(TxtTimeoutMs.Text.Trim(), CultureInfo.InvariantCulture);
            userSettings.ShowPowerKeyTip = ChkShowTip.IsChecked == true;
            return true;
        }

        public bool ValidateInput()
        {
            if (AppHelper.ValidateNumberInput(TxtTimeoutMs, 200, 5000)) return true;
            AppHelper.ShowWarning("等待时间应为200到5000之间的整数。");
            return false;
        }
    }
}
