using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quicker.Domain.Hotkeys
{
    /// <summary>
    /// The function hotkeys and the action hotkeys, stored as JSON in UserSettings.HotKeysData.
    /// Each key is "modifiers|virtualKey"; empty means unassigned.
    /// </summary>
    public class HotKeySettings
    {
        public string KeysForPausePopup { get; set; }
        public string KeysForAppStartVoiceInput { get; set; }
        public string KeysForCancelRunningTasks { get; set; }
        public string KeysForCloseAllFloatButtons { get; set; }
        public string KeysForReloadMouseHook { get; set; }
        public string KeysForSearch { get; set; }
        public string KeysForRepeatLast { get; set; }
        public string KeysForDashboardWindow { get; set; }
        public string KeysForToggleTextFloatWindow { get; set; }
        public string KeysForOpenSettings { get; set; }
        public string KeysForExeSettings { get; set; }

        public List<ActionHotKeyItem> ActionHotkeys { get; set; } = new List<ActionHotKeyItem>();

        /// <summary>
        /// Empty data gives settings with nothing assigned.
        /// </summary>
        public static HotKeySettings FromData(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return new HotKeySettings();
            }
            return JsonConvert.DeserializeObject<HotKeySettings>(data) ?? new HotKeySettings();
        }

        public string ToData()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// A hotkey that runs an action, limited to the processes of BindingProcessName (white list)
    /// or kept away from those of BlackList.
    /// </summary>
    public class ActionHotKeyItem
    {
        public string ActionId { get; set; }
        public string Keys { get; set; }
        public string BindingProcessName { get; set; }
        public string BlackList { get; set; }
        /// <summary>
        /// Wait until the modifier keys are released before running the action.
        /// </summary>
        public bool WaitKeyUp { get; set; }
    }

    /// <summary>
    /// One registered key combination and the action hotkeys that share it.
    /// </summary>
    public class RegisteredHotkeyItem
    {
        public RegisteredHotkeyItem(string keyData, int hotkeyId, IEnumerable<ActionHotKeyItem> actionHotKeyItems)
        {
            KeyData = keyData;
            HotkeyId = hotkeyId;
            ActionHotKeyItems = new List<ActionHotKeyItem>(actionHotKeyItems);
        }

        public string KeyData { get; }
        public int HotkeyId { get; }
        public IList<ActionHotKeyItem> ActionHotKeyItems { get; }
    }
}
