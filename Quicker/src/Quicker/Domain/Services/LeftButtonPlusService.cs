using System.Collections.Generic;
using Quicker.Common.QuickActions;
using WindowsInput.Native;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// The key combinations of the left button plus a second key: the user's saved set, or the
    /// system's predefined one.
    /// </summary>
    public static class LeftButtonPlusService
    {
        /// <summary>
        /// The current set: the one the user saved, else the system's predefined set.
        /// </summary>
        public static IList<PowerKeyActionItem> GetDefaultActions()
        {
            return AppState.DataService?.GetLeftButtonPlusActions() ?? GetSystemPreDefinedActions();
        }

        /// <summary>
        /// The system's predefined set, a new list on each call: right button copies (a long
        /// press cuts), middle button pastes, the X1 button undoes. The actions send the hotkeys
        /// as "modifiers|virtualKey" (Ctrl = 2; a letter's
        /// virtual key is its upper-case character code).
        /// </summary>
        public static IList<PowerKeyActionItem> GetSystemPreDefinedActions()
        {
            return new List<PowerKeyActionItem>
            {
                new PowerKeyActionItem
                {
                    SecondaryKey = (int)VirtualKeyCode.RBUTTON,
                    ActionType = QuickActionType.发送按键, Data = "2|" + (int)'C',
                    LongPressActionType = QuickActionType.发送按键, LongPressData = "2|" + (int)'X',
                    LongPressNotification = "剪切"
                },
                new PowerKeyActionItem
                {
                    SecondaryKey = (int)VirtualKeyCode.MBUTTON,
                    ActionType = QuickActionType.发送按键, Data = "2|" + (int)'V'
                },
                new PowerKeyActionItem
                {
                    SecondaryKey = (int)VirtualKeyCode.XBUTTON1,
                    ActionType = QuickActionType.发送按键, Data = "2|" + (int)'Z'
                }
            };
        }
    }
}
