using Quicker.Common.QuickActions;

namespace Quicker.Common.Entities
{
    /// <summary>
    /// A quick-run command of the search: the command text and the action (id or name) it runs.
    /// </summary>
    public class QuickRunItem
    {
        public QuickActionType ActionType { get; set; }
        public string CmdText { get; set; }
        public string Data { get; set; }
    }
}
