using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Extensions;
using Quicker.Domain.Messages;
using Quicker.Utilities._3rd;
using Xunit;

namespace Quicker.Tests.MainApp
{
    public class HubTests
    {
        [Fact]
        public void NotifyRunAction_DeliversTheRunMessageWithItsArguments()
        {
            var hub = new TinyMessengerHub();
            RunActionMessage received = null;
            var settingsChanges = 0;
            hub.Subscribe<RunActionMessage>(m => received = m);
            hub.Subscribe<UserSettingsChangedMessage>(m => settingsChanges++);

            // The sender must arrive unchanged as the message's Sender.
            hub.NotifyRunAction(this, "act-1", false, true, ActionTrigger.Hotkey, false, null, "input");

            Assert.NotNull(received);
            Assert.Equal("act-1", received.ActionIdOrName);
            Assert.True(received.WaitFinish);
            Assert.Equal(ActionTrigger.Hotkey, received.Trigger);
            Assert.Equal("input", received.InitValue);
            Assert.Same(this, received.Sender);
            // The extra subscription checks that only the run message is published.
            Assert.Equal(0, settingsChanges);
        }
    }
}
