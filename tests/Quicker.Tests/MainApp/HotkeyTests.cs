using System.Collections.Generic;
using Quicker.Domain.Hotkeys;
using Quicker.Domain.Services;
using Quicker.View.Hotkeys;
using Xunit;

namespace Quicker.Tests.MainApp
{
    public class HotkeyTests
    {
        [Fact]
        public void IsProcessAllowed_WhiteListWinsOverBlackList()
        {
            // White list: only its programs, case and ".exe" ignored; the black list is not read.
            Assert.True(HotKeyMgr.IsProcessAllowed("notepad;Code.exe", "code", "code", false));
            Assert.False(HotKeyMgr.IsProcessAllowed("notepad, excel", null, "winword", true));
            // Black list alone: everything but its programs.
            Assert.False(HotKeyMgr.IsProcessAllowed("", "chrome\nfirefox", "FireFox", true));
            Assert.True(HotKeyMgr.IsProcessAllowed(null, "chrome", "explorer", false));
            // Neither: the default.
            Assert.False(HotKeyMgr.IsProcessAllowed(null, " ", "explorer", false));
        }

        [Fact]
        public void HotKeySettings_RoundTripsThroughItsData()
        {
            var settings = new HotKeySettings
            {
                KeysForSearch = "2|32",
                ActionHotkeys = new List<ActionHotKeyItem>
                {
                    new ActionHotKeyItem { ActionId = "a1", Keys = "6|65", BindingProcessName = "notepad", WaitKeyUp = true }
                }
            };

            var back = HotKeySettings.FromData(settings.ToData());

            Assert.Equal("2|32", back.KeysForSearch);
            var item = Assert.Single(back.ActionHotkeys);
            Assert.Equal("a1", item.ActionId);
            Assert.Equal("6|65", item.Keys);
            Assert.True(item.WaitKeyUp);
            // No data yet: nothing assigned, and an empty list to add to.
            Assert.Empty(HotKeySettings.FromData(null).ActionHotkeys);
        }

        [Fact]
        public void DataToString_NamesModifiersAndKey()
        {
            Assert.Equal("Ctrl+Shift+A", Hotkey.DataToString("6|65"));
            Assert.Equal("Alt+F1", Hotkey.DataToString("1|112"));
            Assert.Equal("Ctrl+Win+鼠标中键", Hotkey.DataToString("10|4"));
            // Malformed data is shown as it is.
            Assert.Equal("abc", Hotkey.DataToString("abc"));
        }
    }
}
