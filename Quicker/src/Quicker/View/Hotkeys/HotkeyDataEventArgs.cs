using System;

namespace Quicker.View.Hotkeys
{
    /// <summary>
    /// The hotkey a HotkeyEditorControl now holds; null when it was cleared.
    /// </summary>
    public class HotkeyDataEventArgs : EventArgs
    {
        public Hotkey Hotkey { get; set; }
    }
}
