using System.Windows.Controls;
using Quicker.Common.Entities;

namespace Quicker.Settings.Pages
{
    /// <summary>
    /// A page of the settings window: it shows the settings once (SetData) and writes them back on
    /// OK (SaveData), which returns false after warning the user when the input is refused.
    /// </summary>
    public abstract class SettingPage : UserControl
    {
        public void SetData(UserSettings settings)
        {
            LoadDataToUi(settings);
        }

        public bool SaveData(UserSettings settings)
        {
            return SaveDataFromUi(settings);
        }

        protected abstract void LoadDataToUi(UserSettings settings);

        protected abstract bool SaveDataFromUi(UserSettings settings);
    }
}
