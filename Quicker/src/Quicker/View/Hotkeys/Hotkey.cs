using System;
using System.Globalization;
using System.Text;
using System.Windows.Input;
using Quicker.Utilities;
using WindowsInput.Native;

namespace Quicker.View.Hotkeys
{
    /// <summary>
    /// A key with its modifiers. Its data form is "modifiers|virtualKey" with the Win32
    /// RegisterHotKey modifier bits (Alt 1, Ctrl 2, Shift 4, Win 8), which ModifierKeys shares.
    /// </summary>
    public class Hotkey
    {
        public Hotkey(VirtualKeyCode key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public VirtualKeyCode Key { get; }
        public ModifierKeys Modifiers { get; }

        public string ToData()
        {
            return ((uint)Modifiers).ToString(CultureInfo.InvariantCulture) + "|" + ((uint)Key).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null for empty or malformed data.
        /// </summary>
        public static Hotkey FromData(string data)
        {
            var parts = data?.Split('|');
            if (parts == null || parts.Length != 2
                || !uint.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var modifiers)
                || !uint.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var key))
            {
                return null;
            }
            return new Hotkey((VirtualKeyCode)key, (ModifierKeys)modifiers);
        }

        /// <summary>
        /// The hotkey data as the user reads it, for example "Ctrl+Shift+A"; malformed data is
        /// returned as it is.
        /// </summary>
        public static string DataToString(string data)
        {
            var hotkey = FromData(data);
            return hotkey == null ? data : hotkey.ToString();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if ((Modifiers & ModifierKeys.Control) != 0) sb.Append("Ctrl+");
            if ((Modifiers & ModifierKeys.Shift) != 0) sb.Append("Shift+");
            if ((Modifiers & ModifierKeys.Alt) != 0) sb.Append("Alt+");
            if ((Modifiers & ModifierKeys.Windows) != 0) sb.Append("Win+");
            sb.Append(KeyboardHelper.GetKeyName(Key));
            return sb.ToString();
        }
    }
}
