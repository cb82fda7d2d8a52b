using Quicker.Settings.Code;
using Quicker.View.Settings;

namespace Quicker.View
{
    /// <summary>
    /// The start's entry to the settings window.
    /// </summary>
    public static partial class AppWindowManager
    {
        static partial void OpenSettingsWindow(SettingPageId page)
        {
            SettingsWindow.ShowOnPage(page);
        }
    }
}
