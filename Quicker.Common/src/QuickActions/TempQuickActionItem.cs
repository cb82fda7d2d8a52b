namespace Quicker.Common.QuickActions
{
    /// <summary>
    /// A quick action: what to do (ActionType) and its data. The quick-action editor edits it;
    /// power-key combinations derive from it, and their long-press action is edited through one.
    /// </summary>
    public class TempQuickActionItem
    {
        public QuickActionType ActionType { get; set; }

        public string Data { get; set; }
    }
}
