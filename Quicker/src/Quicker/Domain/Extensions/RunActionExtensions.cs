using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Messages;
using Quicker.Utilities._3rd;
using Quicker.Utilities.Pinyin;

namespace Quicker.Domain.Extensions
{
    public static class RunActionExtensions
    {
        /// <summary>
        /// Asks the app server (which subscribes to RunActionMessage) to run an action.
        /// </summary>
        public static void NotifyRunAction(this ITinyMessengerHub hub, object sender, string actionIdOrName, bool closeWhenComplete,
            bool waitFinish, ActionTrigger trigger, bool handleReturnValue, IMatchResult match, string initValue)
        {
            hub.Publish(new RunActionMessage(sender, actionIdOrName)
            {
                CloseWhenComplete = closeWhenComplete,
                WaitFinish = waitFinish,
                Trigger = trigger,
                HandleReturnValue = handleReturnValue,
                Match = match,
                InitValue = initValue
            });
        }
    }
}
