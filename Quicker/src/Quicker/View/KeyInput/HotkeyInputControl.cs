using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quicker.Utilities;
using Quicker.View.Hotkeys;
using WindowsInput.Native;

namespace Quicker.View.KeyInput
{
    /// <summary>
    /// Takes one key press, with or without modifiers: the keys are collected while held and
    /// KeySelected is raised (with KeyinputEventArgs) when the last one is released.
    /// </summary>
    public class HotkeyInputControl : UserControl
    {
        public class KeyinputEventArgs : EventArgs
        {
            /// <summary>
            /// The modifier keys pressed (Ctrl, Shift, Alt, Win, left or right), in press order.
            /// </summary>
            public List<VirtualKeyCode> Modifiers { get; } = new List<VirtualKeyCode>();

            /// <summary>
            /// The other keys pressed, in press order.
            /// </summary>
            public List<VirtualKeyCode> Keys { get; } = new List<VirtualKeyCode>();
        }

        private const string Prompt = "点此处后按下按键";
        private readonly TextBox _textBox;
        private readonly HashSet<Key> _pressed = new HashSet<Key>();
        private KeyinputEventArgs _input = new KeyinputEventArgs();

        public event EventHandler KeySelected;

        public HotkeyInputControl()
        {
            _textBox = new TextBox
            {
                IsReadOnly = true,
                IsReadOnlyCaretVisible = false,
                Text = Prompt,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            _textBox.PreviewKeyDown += TextBoxOnPreviewKeyDown;
            _textBox.PreviewKeyUp += TextBoxOnPreviewKeyUp;
            _textBox.LostKeyboardFocus += (s, e) => Reset();
            Content = _textBox;
        }

        private void TextBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.None || !_pressed.Add(key)) return;

            var code = (VirtualKeyCode)KeyInterop.VirtualKeyFromKey(key);
            var list = HotkeyEditorControl.IsModifierKey(key) ? _input.Modifiers : _input.Keys;
            if (!list.Contains(code)) list.Add(code);
            _textBox.Text = string.Join("+", _input.Modifiers.Concat(_input.Keys).Select(x => x.GetKeyName()));
        }

        private void TextBoxOnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            _pressed.Remove(key);
            if (_pressed.Count > 0) return;

            var input = _input;
            Reset();
            if (input.Modifiers.Count + input.Keys.Count > 0)
            {
                KeySelected?.Invoke(this, input);
            }
        }

        private void Reset()
        {
            _pressed.Clear();
            _input = new KeyinputEventArgs();
            _textBox.Text = Prompt;
        }
    }
}
