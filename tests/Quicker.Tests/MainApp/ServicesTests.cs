using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Quicker.Common;
using Quicker.Domain;
using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Extensions;
using Quicker.Domain.Services;
using Quicker.Utilities._3rd;
using Xunit;

namespace Quicker.Tests.MainApp
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own temp folder seeded with two
    /// actions, and Dispose deletes it.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mainapp-" + Guid.NewGuid().ToString("N"));
        private readonly TinyMessengerHub _hub = new TinyMessengerHub();
        private readonly PopupState _popupState = new PopupState();
        private readonly DataService _data;
        private readonly AppServer _server;

        public ServicesTests()
        {
            Directory.CreateDirectory(_folder);
            // a2 writes to stderr and exits non-zero, so the failing path can be checked for the
            // stderr text in ErrorMessage.
            File.WriteAllText(Path.Combine(_folder, "actions.json"), JsonConvert.SerializeObject(new List<ActionItem>
            {
                new ActionItem { Id = "a1", Title = "Echo", Data = "/bin/cat" },
                new ActionItem { Id = "a2", Title = "Fail", Data = "/bin/sh -c \"echo oops >&2; exit 3\"" },
            }));
            _data = new DataService(_folder);
            _data.LoadData();
            _server = new AppServer(_data, _hub, _popupState, new PopupMgr(_data, _popupState));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private (bool, ActionContext) Run(string idOrName, string input)
        {
            // Only the id-or-title and the input vary; every other argument is the same for all
            // tests.
            return _server.ExecuteActionByIdOrName(idOrName, null, false, true, false, input, ActionTrigger.Extern);
        }

        [Fact]
        public void ExecuteActionByIdOrName_RunsTheStoredActionByIdOrTitleWithItsInput()
        {
            var (ok, ctx) = Run("a1", "hello");
            Assert.True(ok);
            Assert.Equal("hello", ctx.ReturnResult);
            Assert.False(ctx.ReturnError);

            (ok, ctx) = Run("echo", "by title");
            Assert.True(ok);
            Assert.Equal("by title", ctx.ReturnResult);
            Assert.Equal("a1", _server.LastActionId);
        }

        [Fact]
        public void ExecuteActionByIdOrName_ReportsUnknownAndFailingActionsAsErrors()
        {
            var (ok, ctx) = Run("nope", "x");
            Assert.False(ok);
            Assert.True(ctx.ReturnError);
            Assert.Contains("nope", ctx.ErrorMessage);

            (ok, ctx) = Run("a2", "");
            Assert.False(ok);
            Assert.True(ctx.ReturnError);
            Assert.Contains("oops", ctx.ErrorMessage);
            // A failed run leaves ReturnResult null rather than empty.
            Assert.Null(ctx.ReturnResult);
        }

        [Fact]
        public void NotifyRunAction_ReachesTheAppServerWhichRunsTheAction()
        {
            // Sent through the hub, not the server, so this passes only if the server built in the
            // constructor handles the message.
            _hub.NotifyRunAction(this, "Echo", false, false, ActionTrigger.Hotkey, false, null, "");
            Assert.Equal("a1", _server.LastActionId);
        }

        [Fact]
        public void TogglePause_PausesAndResumesThePopup()
        {
            _server.TogglePause();
            Assert.False(_popupState.IsEnabled);
            _server.TogglePause();
            Assert.True(_popupState.IsEnabled);
        }

        [Fact]
        public void Settings_AndPowerKeys_AreSavedAndLoadedBack()
        {
            // One value goes through TriggerSaveSettings and the rest through SaveSettings, so
            // both save paths are checked against the same reload.
            _data.Settings.HotKeysData = "{}";
            _data.TriggerSaveSettings();
            var settings = _data.Settings;
            settings.OpenWithGlobalHotkey = "2|81";
            settings.KeyTriggers = new Dictionary<int, int> { { 65, 3 } };
            _data.SaveSettings(settings);
            _data.SavePowerKeysData(new Dictionary<int, PowerKey>
            {
                { 4, new PowerKey { Id = Guid.NewGuid(), Key = 4, IsEnabled = true, KeepOriginKeyFunc = true } }
            });

            // A second DataService on the same folder, so the values must come from disk, not
            // memory.
            var loaded = new DataService(_folder);
            loaded.LoadData();

            Assert.Equal("{}", loaded.Settings.HotKeysData);
            Assert.Equal("2|81", loaded.Settings.OpenWithGlobalHotkey);
            Assert.Equal(3, loaded.Settings.KeyTriggers[65]);
            var key = loaded.GetPowerKeys()[4];
            Assert.True(key.IsEnabled && key.KeepOriginKeyFunc);
            // Saving settings and power keys must leave the stored actions readable.
            Assert.Equal("Fail", loaded.GetActionById("a2").Title);
        }
    }
}
