namespace Quicker.Common.QuickActions
{
    /// <summary>
    /// What a quick-run command does.
    /// </summary>
    public enum QuickActionType
    {
        搜索,
    }
}
