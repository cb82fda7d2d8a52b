using Quicker.Domain.Actions.Runtime;
using Quicker.Utilities._3rd;
using Quicker.Utilities.Pinyin;

namespace Quicker.Domain.Messages
{
    /// <summary>
    /// The user's settings were changed and saved; hotkeys and hooks re-read them.
    /// </summary>
    public class UserSettingsChangedMessage : TinyMessageBase
    {
        public UserSettingsChangedMessage(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// The foreground process changed; AppState.CurrentProcessName holds the new one.
    /// </summary>
    public class ActiveProcessChangedMessage : TinyMessageBase
    {
        public ActiveProcessChangedMessage(object sender, string processName) : base(sender)
        {
            ProcessName = processName;
        }

        public string ProcessName { get; }
    }

    /// <summary>
    /// Asks the app server to run an action by its id or title.
    /// </summary>
    public class RunActionMessage : TinyMessageBase
    {
        public RunActionMessage(object sender, string actionIdOrName) : base(sender)
        {
            ActionIdOrName = actionIdOrName;
        }

        public string ActionIdOrName { get; }
        public bool CloseWhenComplete { get; set; }
        public bool WaitFinish { get; set; }
        public ActionTrigger Trigger { get; set; }
        public bool HandleReturnValue { get; set; }
        public IMatchResult Match { get; set; }
        public string InitValue { get; set; }
    }

    public static class HubExtensions
    {
        public static void NotifyUserSettingsChange(this ITinyMessengerHub hub, object sender)
        {
            hub.Publish(new UserSettingsChangedMessage(sender));
        }

        public static void NotifyActiveProcessChange(this ITinyMessengerHub hub, object sender, string processName)
        {
            hub.Publish(new ActiveProcessChangedMessage(sender, processName));
        }
    }
}
