using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quicker.Common.QuickActions;
using Quicker.Domain;
using Quicker.Domain.Services;
using Xunit;

namespace Quicker.Tests.MainApp.PowerKeys
{
    // Runs with the web tests, which share AppState.DataService.
    [Collection("WebApi")]
    public class PowerKeyTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance; Dispose removes it, so tests don't see each other's data.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "powerkeys-" + Guid.NewGuid().ToString("N"));
        private readonly DataService _data;

        public PowerKeyTests()
        {
            _data = new DataService(_folder);
            _data.LoadData();
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void Combinations_AreStoredWithTheirLongPressAction_AndClonesAreIndependent()
        {
            var item = new PowerKeyActionItem
            {
                AdornKey = 0x11, SecondaryKey = 65, BindingProcessName = "notepad", Group = "编辑", IsDisabled = true,
                ActionType = QuickActionType.打开, Data = "https://a.example",
                LongPressActionType = QuickActionType.发送按键, LongPressData = "2|67", LongPressNotification = "复制"
            };
            _data.SavePowerKeysData(new Dictionary<int, PowerKey>
            {
                { 20, new PowerKey { Key = 20, KeyActions = new List<PowerKeyActionItem> { item } } }
            });

            // A second service on the same folder proves the combinations were written to disk.
            var loaded = new DataService(_folder);
            loaded.LoadData();
            var back = loaded.GetPowerKeys()[20].KeyActions.Single();
            Assert.Equal((0x11, 65, "notepad", "编辑", true), (back.AdornKey.Value, back.SecondaryKey.Value, back.BindingProcessName, back.Group, back.IsDisabled));
            Assert.Equal((QuickActionType.打开, "https://a.example", "复制"), (back.ActionType, back.Data, back.LongPressNotification));
            // The long-press fields become the temporary item's ActionType and Data.
            var longPress = back.CreateLongPressTempItem();
            Assert.Equal((QuickActionType.发送按键, "2|67"), (longPress.ActionType, longPress.Data));

            var clone = new List<PowerKeyActionItem> { back }.Clone().Single();
            Assert.NotSame(back, clone);
            Assert.Equal((back.SecondaryKey, back.Group, back.LongPressData), (clone.SecondaryKey, clone.Group, clone.LongPressData));
            // Changing the clone must leave the original untouched.
            clone.LongPressData = "changed";
            Assert.Equal("2|67", back.LongPressData);
        }

        [Fact]
        public void LeftButtonPlus_UsesTheSystemSetUntilTheUserSavesOne()
        {
            // AppState.DataService is global, so it is restored in finally even when an assert
            // fails.
            var old = AppState.DataService;
            AppState.DataService = _data;
            try
            {
                var defaults = LeftButtonPlusService.GetDefaultActions();
                Assert.Equal(new int?[] { 2, 4, 5 }, defaults.Select(x => x.SecondaryKey));
                Assert.Equal(("2|67", "2|88"), (defaults[0].Data, defaults[0].CreateLongPressTempItem().Data));
                defaults[0].Data = "changed";
                // Each call gives fresh items: editing one changes neither later results nor the
                // system set.
                Assert.Equal("2|67", LeftButtonPlusService.GetSystemPreDefinedActions()[0].Data);

                // The window edits a clone; its caller saves the result.
                var work = LeftButtonPlusService.GetDefaultActions().Clone();
                work.RemoveAt(2);
                work.Add(new PowerKeyActionItem { SecondaryKey = 65, ActionType = QuickActionType.搜索, Data = "a1" });
                _data.SaveLeftButtonPlusActions(work);
                // A saved set replaces the defaults entirely and keeps its own order.
                Assert.Equal(new int?[] { 2, 4, 65 }, LeftButtonPlusService.GetDefaultActions().Select(x => x.SecondaryKey));

                // A set the user emptied stays empty.
                _data.SaveLeftButtonPlusActions(new List<PowerKeyActionItem>());
                Assert.Empty(LeftButtonPlusService.GetDefaultActions());
            }
            finally
            {
                AppState.DataService = old;
            }
        }
    }
}
