namespace Quicker.Common.QuickActions
{
    /// <summary>
    /// What a quick-run command does.
    /// </summary>
    public enum QuickActionType
    {
        搜索,
        /// <summary>Sends the hotkey whose data ("modifiers|virtualKey") is the data.</summary>
        发送按键,
        /// <summary>Opens the URL or file that is the data.</summary>
        打开,
    }
}
