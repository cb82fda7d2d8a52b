namespace Quicker.Common.QuickActions
{
    /// <summary>
    /// What a quick action does with its data.
    /// </summary>
    public enum QuickActionType
    {
        /// <summary>Runs the action whose id or name is the data.</summary>
        动作 = 0,
        /// <summary>Sends the hotkey whose data ("modifiers|virtualKey") is the data.</summary>
        发送按键 = 1,
        /// <summary>Opens the URL or file that is the data.</summary>
        打开 = 2,
        /// <summary>Searches with the action whose id or name is the data.</summary>
        搜索 = 3,
    }
}
