namespace Quicker.Utilities
{
    /// <summary>
    /// Local options of this machine, kept in the app's own settings.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// Whether web requests go through the system proxy.
        /// </summary>
        public static bool UseSystemProxy
        {
            get => Properties.Settings.Default.UseSystemProxy;
            set
            {
                Properties.Settings.Default.UseSystemProxy = value;
                Properties.Settings.Default.Save();
            }
        }
    }
}
