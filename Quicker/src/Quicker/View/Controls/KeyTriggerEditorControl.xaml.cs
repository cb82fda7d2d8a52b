/*
 * Lets the user bind single keys to grid buttons: buttons from two canvases share one
 * index-to-button dictionary, while _keyBtnMaps maps a virtual key code to a button index. SetData
 * loads existing bindings and labels the buttons. Clicking a button selects it, and a key picked
 * in HotkeyInputControl is bound to the selected button; selection then moves on to the next
 * index. SaveData writes the map and the checkbox state back into UserSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Quicker.Common.Entities;
using Quicker.Utilities;
using Quicker.Utilities.UI;
using Quicker.View.KeyInput;
using WindowsInput.Native;

namespace Quicker.View.Controls
{
    /// <summary>
    /// KeyTriggerEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class KeyTriggerEditorControl : UserControl
    {
        /// <summary>
        /// Button index (read from each button's Tag) to button, filled by both canvases in
        /// CreateButtons.
        /// </summary>
        readonly IDictionary<int, ToggleButton> _buttonsDict;
        ToggleButton _selectedBtn;
        /// <summary>
        /// Key is the integer VirtualKeyCode and value is a button index, so a key can trigger only
        /// one button; the code also keeps at most one key per button.
        /// </summary>
        readonly IDictionary<int, int> _keyBtnMaps;

        public KeyTriggerEditorControl()
        {
            this._buttonsDict = new Dictionary<int, ToggleButton>();
            this._keyBtnMaps = new Dictionary<int, int>();
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
            CreateButtons();
        }

        #region 与主界面交互

        /// <summary>
        /// Labels are refreshed only for indices that appear in the loaded map; other buttons keep
        /// their current Content.
        /// </summary>
        public void SetData(UserSettings userSettings)
        {
            if (userSettings.KeyTriggers != null)
            {
                foreach (var pair in userSettings.KeyTriggers)
                {
                    _keyBtnMaps.Add(pair);
                }

                foreach (var pair in _keyBtnMaps)
                {
                    UpdateButtonText(this._buttonsDict[pair.Value]);
                }
            }

            ChkEnableKeyTriggerWhenPopupByMouse.IsChecked = userSettings.EnableKeyTriggerWhenPopupByMouse;
        }

        /// <summary>
        /// Returns the live map rather than a copy, so SaveData and callers see later edits.
        /// </summary>
        public IDictionary<int, int> GetData()
        {
            return this._keyBtnMaps;
        }

        /// <summary>
        /// Preselects index 0 so that a key chosen right after opening already has a target button.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this._selectedBtn == null)
            {
                SelectButton(this._buttonsDict[0]);
            }
        }

        #endregion

        private void CreateButtons()
        {
            // Brush for invalid buttons is a semi-transparent light gray (alpha 200).
            SetValue(ActionButton.InvalidButtonColorProperty, ColorBrushHelper.GetBrush(Color.FromArgb(200, 240, 240, 240)));

            CanvasGlobal.Height = 154;
            this.CanvasContext.Height = 205;
            CanvasGlobal.Width = CanvasContext.Width = 205;

            // Both calls add into the same _buttonsDict and attach the same key and mouse
            // handlers.
            AppHelper.CreateToggleButtonsOnCanvas(this.CanvasGlobal, 3, 4, true, 50, 1, this._buttonsDict, button =>
            {
                button.Focusable = true;
                button.PreviewKeyDown += ButtonOnPreviewKeyDown;
                button.PreviewMouseDown += this.ButtonOnClick;
            });

            AppHelper.CreateToggleButtonsOnCanvas(this.CanvasContext, 4, 4, false, 50, 1, this._buttonsDict, button =>
            {
                button.Focusable = true;
                button.PreviewKeyDown += ButtonOnPreviewKeyDown;
                button.PreviewMouseDown += this.ButtonOnClick;
            });
        }

        private void ButtonOnChecked(object sender, RoutedEventArgs e)
        {
            if (this._selectedBtn != null)
            {
                this._selectedBtn.IsChecked = false;
            }

            var btn = sender as ToggleButton;
            this._selectedBtn = btn;

        }

        private void ButtonOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Hooked to PreviewMouseDown; marking the event handled keeps the ToggleButton from
        /// toggling itself, so SelectButton alone controls IsChecked.
        /// </summary>
        private void ButtonOnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as ToggleButton;
            SelectButton(btn);
            e.Handled = true;
        }

        /// <summary>
        /// Validates the picked key, rebinds it to the selected button and advances the selection.
        /// </summary>
        private void HotkeyInputControl_OnKeySelected(object sender, EventArgs e)
        {
            if (this._selectedBtn == null)
            {
                AppHelper.ShowWarning("请先选择要设置触发键的按钮。");
                return;
            }

            var btnIndex = Convert.ToInt32(_selectedBtn.Tag, System.Globalization.CultureInfo.InvariantCulture);

            var modifiers = (e as HotkeyInputControl.KeyinputEventArgs).Modifiers;
            var keys = (e as HotkeyInputControl.KeyinputEventArgs).Keys;

            // Exactly one key is accepted, whether it is a modifier or a normal key; two keys or
            // none show a warning and change nothing.
            if (modifiers.Count + keys.Count > 1)
            {
                AppHelper.ShowWarning("只能设置单个按键。");
                return;
            }

            if(modifiers.Count + keys.Count == 0)
            {
                AppHelper.ShowWarning("没有选择按键。");
                return;
            }

            VirtualKeyCode key;
            if (modifiers.Count > 0)
            {
                    key = modifiers[0];
            }
            else
            {
                key = keys[0];
            }

            // Control keys and Escape are rejected as trigger keys.
            if (new[] { VirtualKeyCode.CONTROL, VirtualKeyCode.LCONTROL, VirtualKeyCode.RCONTROL, VirtualKeyCode.ESCAPE }
                .Contains(key))
            {
                AppHelper.ShowWarning($"按键 {key.GetKeyName()} 不可使用。");
                return;
            }

            // A key already bound anywhere is refused, including when it is bound to this same
            // button.
            if (this._keyBtnMaps.ContainsKey((int)key))
            {
                AppHelper.ShowWarning("按键已使用。");
                return;
            }

            // Any old key of this button is dropped first; ToList avoids changing the dictionary
            // while enumerating it.
            foreach (var pair in this._keyBtnMaps.Where(x => x.Value == btnIndex).ToList())
            {
                this._keyBtnMaps.Remove(pair);
            }

            _keyBtnMaps.Add((int)key, btnIndex);
            UpdateButtonText(this._selectedBtn);

            // Picks the first entry in dictionary order whose index is higher than the current
            // one; after the highest index the selection wraps to index 0.
            if (_buttonsDict.Any(x => x.Key > btnIndex))
            {
                var nextPair = _buttonsDict.FirstOrDefault(x => x.Key > btnIndex);
                SelectButton(nextPair.Value);
            }
            else
            {
                SelectButton(this._buttonsDict[0]);
            }
        }

        #region 私有方法

        /// <summary>
        /// Keeps a single checked button by unchecking the previous selection before checking the
        /// new one.
        /// </summary>
        private void SelectButton(ToggleButton btn)
        {
            if (this._selectedBtn != null)
            {
                this._selectedBtn.IsChecked = false;
            }

            btn.IsChecked = true;
            this._selectedBtn = btn;
        }

        private void UpdateButtonText(ToggleButton btn)
        {
            var btnIndex = Convert.ToInt32(btn.Tag, System.Globalization.CultureInfo.InvariantCulture);
            // When no key maps to this index, FirstOrDefault yields a pair with Key 0, so the
            // label is cleared; a key such as 65 becomes that key's name.
            var pair = this._keyBtnMaps.FirstOrDefault(x => x.Value == btnIndex);
            if (pair.Key >= 1)
            {
                this._buttonsDict[btnIndex].Content = ((VirtualKeyCode)pair.Key).GetKeyName();
            }
            else
            {
                this._buttonsDict[btnIndex].Content = null;
            }
        }
        #endregion

      
        /// <summary>
        /// Replaces every stored trigger with the current map, creating the dictionary if it is
        /// missing, and always returns true.
        /// </summary>
        public bool SaveData(UserSettings UserSettings)
        {
            var pairs = GetData();
            if (UserSettings.KeyTriggers == null)
            {
                UserSettings.KeyTriggers = new System.Collections.Concurrent.ConcurrentDictionary<int, int>();
            }
            else
            {
                UserSettings.KeyTriggers.Clear();
            }

            foreach (var pair in pairs)
            {
                UserSettings.KeyTriggers.Add(pair);
            }

            UserSettings.EnableKeyTriggerWhenPopupByMouse = ChkEnableKeyTriggerWhenPopupByMouse.IsChecked == true;
            return true;
        }
    }
}
