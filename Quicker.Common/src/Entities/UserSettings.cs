using System.Collections.Generic;

namespace Quicker.Common.Entities
{
    /// <summary>
    /// The user's settings, stored as JSON in the user's data folder by the main app's data
    /// service and sent to the web API on save.
    /// </summary>
    public class UserSettings
    {
        // Basic
        public bool ShowStartupTip { get; set; } = true;
        public bool ShowMenuWhenLeftClickEmptyButton { get; set; }
        public bool EnableCyclePaging { get; set; }
        public bool EnableTextFloatingPanel { get; set; }
        public bool ShowActionNewVersionTip { get; set; } = true;
        public bool ShowNewExeSettingTips { get; set; } = true;
        public bool HideContextProcessIcon { get; set; }
        public bool DisableOnFullscreenApp { get; set; }

        /// <summary>
        /// The block list: programs in which the popup does not open.
        /// </summary>
        public List<SpecialExeItem> SpecialExeList { get; set; } = new List<SpecialExeItem>();

        public List<QuickRunItem> QuickRunItems { get; set; } = new List<QuickRunItem>();

        /// <summary>
        /// Null until the context menu page saves its options.
        /// </summary>
        public ContextMenuSettings ContextMenuSettings { get; set; }

        // Opening the popup
        public bool OpenPopWithMiddleClick { get; set; } = true;
        public bool OpenPopWithXButton1Click { get; set; }
        public bool OpenPopWithXButton2Click { get; set; }
        public bool OpenPopWithCtrlMiddleClick { get; set; }
        public bool OpenPopWithCtrlRightClick { get; set; }
        public bool OpenPopWithCtrlClick { get; set; }
        public bool OpenPopWithLongMiddlePress { get; set; }
        public bool OpenPopWithLongRightPress { get; set; }
        public bool OpenPopWithRightPressMove { get; set; }
        public bool OpenPopupWithCircle { get; set; }
        public bool OpenPopWithWheelLeft { get; set; }
        public bool RestoreOriginEventIfMouseDownTimeout { get; set; }
        public bool EnableReleaseOnButtonTrigger { get; set; }
        public bool EnableHookDetector { get; set; }
        public int MoveTriggerDistance { get; set; } = 10;
        public int RightBtnPopupDelayMs { get; set; } = 300;
        public bool ToMousePosWhenOpenByKeyboard { get; set; }
        public bool ActiveCursorPositionWindowWhenPopupWithKeyboard { get; set; }

        /// <summary>
        /// The popup's global hotkey as "modifiers|virtualKey".
        /// </summary>
        public string OpenWithGlobalHotkey { get; set; }

        /// <summary>
        /// The function and action hotkeys, as the JSON of HotKeySettings.
        /// </summary>
        public string HotKeysData { get; set; }

        // Power keys: how long the second key is awaited after the leader key, and whether the
        // available combinations are shown meanwhile.
        public int PowerKeyTimeoutMs { get; set; } = 1000;
        public bool ShowPowerKeyTip { get; set; }

        // Circle menu and gestures
        public bool EnableCircleMenu { get; set; }
        /// <summary>
        /// The button that opens the circle menu, as an int of KeyButtonCombination
        /// (CircleMenuTriggerType names the same values).
        /// </summary>
        public int CircleMenuTrigger { get; set; }
        public int GestureTrigger { get; set; }
        public bool GestureHideTrack { get; set; }
        public bool CircleMenuLimitInScreen { get; set; } = true;
        public bool CircleMenuHideLabelIfHaveIcon { get; set; }
        public double CircleMenuSize { get; set; } = 300;
        public int CircleMenuTimeoutMs { get; set; } = 500;

        // Key triggers: virtual key code to panel button index
        public IDictionary<int, int> KeyTriggers { get; set; }
        public bool EnableKeyTriggerWhenPopupByMouse { get; set; }

        public bool EnableLeftButtonPlus { get; set; }
    }
}
