using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Quicker.Common.Entities;
using Quicker.Common.QuickActions;
using Quicker.Domain.Messages;
using Quicker.Domain.PowerMouse;
using Quicker.Domain.Services;
using Quicker.Utilities._3rd;
using Quicker.View.Settings;
using Xunit;

namespace Quicker.Tests.MainApp.Settings
{
    /// <summary>
    /// Each page is a function that edits the settings and returns false to refuse; SaveAll returns
    /// the refusing page's index, or -1.
    /// </summary>
    public class SettingsSaveTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        private readonly TinyMessengerHub _hub = new TinyMessengerHub();
        private readonly List<object> _announced = new List<object>();
        private readonly DataService _data;

        public SettingsSaveTests()
        {
            Directory.CreateDirectory(_folder);
            _data = new DataService(_folder);
            _data.LoadData();
            // Records the sender of each change message, to check both that an announcement
            // happens and who it names.
            _hub.Subscribe<UserSettingsChangedMessage>(m => _announced.Add(m.Sender));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A fresh DataService, so only what reached settings.json is seen.
        /// </summary>
        private UserSettings Reload()
        {
            var data = new DataService(_folder);
            data.LoadData();
            return data.Settings;
        }

        [Fact]
        public void SaveAll_StopsAtTheFirstRefusingPageWithoutChangingStoringOrAnnouncing()
        {
            var ran = new List<int>();
            var refused = SettingsSaver.SaveAll(_data, _hub, this, new List<Func<UserSettings, bool>>
            {
                s => { ran.Add(0); s.OpenPopWithMiddleClick = false; return true; },
                s => { ran.Add(1); return false; },
                s => { ran.Add(2); return true; },
            });

            // Pages run in list order and stop at the first refusal; page 2 never runs.
            Assert.Equal(1, refused);
            Assert.Equal(new[] { 0, 1 }, ran);
            // Page 0 set this to false, yet the service still holds true, so a refused save leaves
            // the live settings untouched.
            Assert.True(_data.Settings.OpenPopWithMiddleClick);
            // The folder started empty, so a missing file shows nothing was written.
            Assert.False(File.Exists(Path.Combine(_folder, "settings.json")));
            Assert.Empty(_announced);
        }

        [Fact]
        public void SaveAll_StoresWhatThePagesSavedInOrderAndAnnouncesTheChange()
        {
            // Page 1 returns true only if it sees page 0's edits, so pages share one settings
            // object in order. It also compares a CircleMenuTriggerType value through
            // KeyButtonCombination, so RightPressMove and Right must have the same underlying
            // value.
            var refused = SettingsSaver.SaveAll(_data, _hub, this, new List<Func<UserSettings, bool>>
            {
                // The popup page's migration: right-press-move becomes the circle-menu trigger.
                s => { s.CircleMenuTrigger = (int)CircleMenuTriggerType.RightPressMove; s.OpenPopWithRightPressMove = false; return true; },
                s => (KeyButtonCombination)s.CircleMenuTrigger == KeyButtonCombination.Right && !s.OpenPopWithRightPressMove,
                s =>
                {
                    s.SpecialExeList.Add(new SpecialExeItem { ExeName = "game.exe", Description = "游戏", Icon = "" });
                    s.QuickRunItems.Add(new QuickRunItem { ActionType = QuickActionType.搜索, CmdText = "g", Data = "a1" });
                    s.ContextMenuSettings = new ContextMenuSettings { EnableControlLongCTrigger = true, TriggerIntervalMs = 800 };
                    // ServicesTests stores a plain Dictionary here; this one stores a
                    // ConcurrentDictionary, and either must survive the JSON round trip.
                    s.KeyTriggers = new ConcurrentDictionary<int, int>();
                    s.KeyTriggers.Add(new KeyValuePair<int, int>(0x41, 100));
                    s.EnableKeyTriggerWhenPopupByMouse = true;
                    return true;
                },
            });

            Assert.Equal(-1, refused);
            // Announced exactly once, naming the sender passed to SaveAll.
            Assert.Equal(new object[] { this }, _announced);
            var stored = Reload();
            Assert.Equal((int)KeyButtonCombination.Right, stored.CircleMenuTrigger);
            Assert.Equal("game.exe", Assert.Single(stored.SpecialExeList).ExeName);
            var cmd = Assert.Single(stored.QuickRunItems);
            Assert.Equal((QuickActionType.搜索, "g", "a1"), (cmd.ActionType, cmd.CmdText, cmd.Data));
            Assert.Equal((true, 800), (stored.ContextMenuSettings.EnableControlLongCTrigger, stored.ContextMenuSettings.TriggerIntervalMs));
            Assert.Equal(100, stored.KeyTriggers[0x41]);
            Assert.True(stored.EnableKeyTriggerWhenPopupByMouse);
        }

        [Fact]
        public void SettingsStoredBeforeTheNewMembers_LoadWithTheirDefaults()
        {
            // A file holding only two members, to check that every other member loads with its
            // default.
            File.WriteAllText(Path.Combine(_folder, "settings.json"), "{\"OpenPopWithMiddleClick\":false,\"CircleMenuSize\":450}");
            var stored = Reload();

            Assert.False(stored.OpenPopWithMiddleClick);
            Assert.Equal(450, stored.CircleMenuSize);
            // Missing lists load as empty, but a missing ContextMenuSettings stays null, so
            // readers must check it for null.
            Assert.Empty(stored.SpecialExeList);
            Assert.Empty(stored.QuickRunItems);
            Assert.Null(stored.ContextMenuSettings);
            Assert.Equal(KeyButtonCombination.NA, (KeyButtonCombination)stored.CircleMenuTrigger);
            var contextMenu = new ContextMenuSettings();
            // Defaults of a new ContextMenuSettings: off, 500 ms, empty string.
            Assert.Equal((false, 500, ""), (contextMenu.EnableControlLongCTrigger, contextMenu.TriggerIntervalMs, contextMenu.TextSearchUrls));
        }
    }
}
