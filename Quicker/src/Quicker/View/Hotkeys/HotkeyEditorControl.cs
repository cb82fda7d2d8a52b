using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WindowsInput.Native;

namespace Quicker.View.Hotkeys
{
    /// <summary>
    /// A box that takes one hotkey: press a key with its modifiers. Backspace, Delete or Escape
    /// without modifiers clear it. Its data form is that of Hotkey ("modifiers|virtualKey").
    /// </summary>
    public class HotkeyEditorControl : UserControl
    {
        private readonly TextBox _textBox;
        private Hotkey _hotkey;

        /// <summary>
        /// Raised when the user sets or clears the hotkey, or the Hotkey property is set.
        /// </summary>
        public event EventHandler<HotkeyDataEventArgs> HotkeyChanged;

        public HotkeyEditorControl()
        {
            _textBox = new TextBox
            {
                IsReadOnly = true,
                IsReadOnlyCaretVisible = false,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            _textBox.PreviewKeyDown += TextBoxOnPreviewKeyDown;
            Content = _textBox;
            UpdateText();
        }

        public Hotkey Hotkey
        {
            get => _hotkey;
            set
            {
                _hotkey = value;
                UpdateText();
                HotkeyChanged?.Invoke(this, new HotkeyDataEventArgs { Hotkey = value });
            }
        }

        /// <summary>
        /// Shows the stored hotkey data without raising HotkeyChanged; empty or malformed data
        /// shows no hotkey.
        /// </summary>
        public void SetData(string data)
        {
            _hotkey = Hotkey.FromData(data);
            UpdateText();
        }

        /// <summary>
        /// The hotkey's data, null when there is none.
        /// </summary>
        public string GetKeyData()
        {
            return _hotkey?.ToData();
        }

        private void TextBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = Keyboard.Modifiers;
            if (modifiers == ModifierKeys.None && (key == Key.Back || key == Key.Delete || key == Key.Escape))
            {
                Hotkey = null;
                return;
            }

            // A modifier alone is no hotkey: wait for the main key.
            if (IsModifierKey(key) || key == Key.None)
            {
                return;
            }

            Hotkey = new Hotkey((VirtualKeyCode)KeyInterop.VirtualKeyFromKey(key), modifiers);
        }

        internal static bool IsModifierKey(Key key)
        {
            return key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                   || key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin;
        }

        private void UpdateText()
        {
            _textBox.Text = _hotkey == null ? "无" : _hotkey.ToString();
        }
    }
}
