/*
 * Registers global hotkeys with Windows against the main popup window's handle and dispatches the
 * WM_HOTKEY messages to built-in functions or to user actions. SetupHotkeys installs the
 * window-message hook once, unregisters everything, then registers the panel trigger, the fixed
 * function hotkeys (ids 9000 to 9011) and the action hotkeys parsed from user settings. Action
 * hotkeys take ids from 9100 up, one id per distinct key combination shared by every action item
 * bound to it. UpdateActionHotkeys reruns on each foreground process change so only items allowed
 * for that process stay attached. _registeredHotkeys is the shared record of ids in use, with a
 * null value marking a non-action hotkey.
 */
using log4net;
using Quicker.Common;
using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Extensions;
using Quicker.Domain.Hotkeys;
using Quicker.Domain.Messages;
using Quicker.Settings.Code;
using Quicker.Utilities;
using Quicker.Utilities._3rd;
using Quicker.Utilities.UI;
using Quicker.Utilities.Win32;
using Quicker.View;
using Quicker.View.Hotkeys;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace Quicker.Domain.Services
{
    public class HotKeyMgr
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        // The window and its source are kept in object fields so that the class loads without WPF
        // (Mono resolves field types on load; the tests call IsProcessAllowed under Mono).
        private object _mainWindowRef;
        private object _sourceRef;
        /// <summary>
        /// Cast back on each use; every Win32 call here takes this window's handle, so it must be
        /// set before any registration.
        /// </summary>
        private PopupWindow _mainWindow { get => (PopupWindow)_mainWindowRef; set => _mainWindowRef = value; }
        private readonly ITinyMessengerHub _hub;
        private readonly DataService _dataService;
        private readonly PopupMgr _popupMgr;
        private readonly AppServer _appServer;
        private readonly PopupState _popupState;
        private readonly TextFloatPanelMgr _textFloatPanelMgr;
        private HwndSource _source { get => (HwndSource)_sourceRef; set => _sourceRef = value; }
        /// <summary>
        /// Fixed ids for built-in functions, each handled by one branch of ProcessHotkeyAction; all
        /// lie below ACTION_HOTKEY_START, so they never clash with action ids.
        /// </summary>
        private const int PANEL_TRIGGER_KEY_ID = 9000;
        private const int PAUSE_POPUP_KEYID = 9001;
        private const int APP_START_VOICE_INPUT = 9002;
        private const int CANCEL_RUNNING_TASKS = 9003;
        private const int CLOSE_FLOAT_ACTIONS = 9004;
        private const int RELOAD_MOUSE_HOOK = 9005;
        private const int SHOW_SEARCH = 9006;
        private const int REPEAT_LAST = 9007;
        private const int DASHBOARD_WINDOW = 9008;
        private const int TOGGLE_TEXT_FLOAT_WINDOW = 9009;
        private const int OPEN_SETTINGS = 9010;
        private const int OPEN_EXESETTINGS = 9011;

        /// <summary>
        /// Ids at or above this value are action slots and always map to a non-null
        /// RegisteredHotkeyItem, since only RegisterActionHotkey creates them.
        /// </summary>
        private const int ACTION_HOTKEY_START = 9100;
        /// <summary>
        /// Every id recorded here is unregistered by ReleaseHotKeys; an action id is recorded
        /// before RegisterHotkey runs, whatever its result.
        /// </summary>
        private readonly IDictionary<int, RegisteredHotkeyItem> _registeredHotkeys = new Dictionary<int, RegisteredHotkeyItem>();
        private string _prevProcName = string.Empty;//用于判断当前进程是否发生改变，如果未发生改变，不更新快捷键
        /// <summary>
        /// Action hotkey items from the last parsed settings; UpdateActionHotkeys filters them by
        /// the current process.
        /// </summary>
        private IList<ActionHotKeyItem> _actionHotKeyItems = new List<ActionHotKeyItem>();
        /// <summary>
        /// Key strings of function hotkeys Windows refused, cleared at each SetupHotkeys; panel and
        /// action hotkey failures are not added.
        /// </summary>
        public IList<string> FailedHotkeys { get; } = new List<string>();

        public HotKeyMgr(PopupWindow mainWindow, ITinyMessengerHub hub, DataService dataService, PopupMgr popupMgr, AppServer appServer, PopupState popupState,
            TextFloatPanelMgr textFloatPanelMgr)
        {
            _mainWindow = mainWindow;
            _hub = hub;
            _dataService = dataService;
            _popupMgr = popupMgr;
            _appServer = appServer;
            _popupState = popupState;
            _textFloatPanelMgr = textFloatPanelMgr;
            // The hub handlers can fire before SetupHotkeys has run; UpdateActionHotkeys then does
            // nothing because _actionHotKeyItems starts empty.
            AppState.HotkeyMgr = this;
            _hub.Subscribe<UserSettingsChangedMessage>(UserSettingsChanged);
            _hub.Subscribe<ActiveProcessChangedMessage>(OnActiveProcessChanged);
        }


        private void OnActiveProcessChanged(ActiveProcessChangedMessage obj)
        {
            if (!_popupState.IsEnabled) return;//关闭弹出时不处理
            if (AppState.CurrentProcessName != _prevProcName)//如果进程不一样才更新热键
            {
                // Runs on the UI thread at Send priority; Win32 RegisterHotKey cannot tie a hotkey
                // to a window created by another thread.
                AppHelper.RunOnUiThread(false, () =>
                {
                    UpdateActionHotkeys();
                }, DispatcherPriority.Send);

                // Updated right after queuing, before the update runs, so repeated messages for
                // the same process queue nothing more.
                _prevProcName = AppState.CurrentProcessName;
            }
        }

        private void UserSettingsChanged(UserSettingsChangedMessage obj)
        {
            // Deferred to the dispatcher so registration runs on the UI thread; with no current
            // Application nothing is re-registered.
            Application.Current?.Dispatcher.InvokeAsync(() =>
            {
                SetupHotkeys();
            });
        }

        public void SetupHotkeys()
        {
            // The hook is installed only on the first call; later calls reuse the same HwndSource.
            CreateHook();
            // Everything is unregistered first, so each call rebuilds the full set from current
            // settings, action slots included.
            ReleaseHotKeys();
            FailedHotkeys.Clear();
            var userSettingsHotkeys = _dataService.Settings.HotKeysData;
            // The panel trigger goes straight through RegisterHotkey, so a failure only shows a
            // warning and is not listed in FailedHotkeys.
            if (RegisterHotkey(_dataService.Settings.OpenWithGlobalHotkey, PANEL_TRIGGER_KEY_ID))
            {
                _registeredHotkeys.Add(PANEL_TRIGGER_KEY_ID, null);
            }
            // With empty hotkey data the action list is emptied, so a later process change
            // registers nothing.
            _actionHotKeyItems = new List<ActionHotKeyItem>();
            if (!string.IsNullOrEmpty(userSettingsHotkeys))
            {
                var hotkeySettings = HotKeySettings.FromData(userSettingsHotkeys);
                _actionHotKeyItems = hotkeySettings.ActionHotkeys;
                // Each call claims one fixed id; an empty key string is skipped without a warning.
                RegisterFuncHotkey(hotkeySettings.KeysForPausePopup, PAUSE_POPUP_KEYID);
                RegisterFuncHotkey(hotkeySettings.KeysForAppStartVoiceInput, APP_START_VOICE_INPUT);
                RegisterFuncHotkey(hotkeySettings.KeysForCancelRunningTasks, CANCEL_RUNNING_TASKS);
                RegisterFuncHotkey(hotkeySettings.KeysForCloseAllFloatButtons, CLOSE_FLOAT_ACTIONS);
                RegisterFuncHotkey(hotkeySettings.KeysForReloadMouseHook, RELOAD_MOUSE_HOOK);
                RegisterFuncHotkey(hotkeySettings.KeysForSearch, SHOW_SEARCH);
                RegisterFuncHotkey(hotkeySettings.KeysForRepeatLast, REPEAT_LAST);
                RegisterFuncHotkey(hotkeySettings.KeysForDashboardWindow, DASHBOARD_WINDOW);
                RegisterFuncHotkey(hotkeySettings.KeysForToggleTextFloatWindow, TOGGLE_TEXT_FLOAT_WINDOW);
                RegisterFuncHotkey(hotkeySettings.KeysForOpenSettings, OPEN_SETTINGS);
                RegisterFuncHotkey(hotkeySettings.KeysForExeSettings, OPEN_EXESETTINGS);
                // Attaches the action items allowed for the current foreground process.
                UpdateActionHotkeys();
            }
        }

        private bool IsHotkeyValidForCurrentProcess(ActionHotKeyItem item)
        {
            // Passing true means an action with neither a whitelist nor a blacklist is allowed in
            // every process.
            return IsProcessAllowed(item.BindingProcessName, item.BlackList, AppState.CurrentProcessName, true);
        }

        /// <summary>
        /// A non-empty whitelist alone decides; otherwise a non-blank blacklist inverts the
        /// membership test; with neither, defaultAllowed is returned. A whitelist of only spaces
        /// still counts as set, while a blank blacklist is ignored. Example: empty whitelist and a
        /// blacklist naming the current process gives false.
        /// </summary>
        public static bool IsProcessAllowed(string whiteList, string blackList, string processname, bool defaultAllowed)
        {
            if (!string.IsNullOrEmpty(whiteList))
            {
                return ProcessHelper.IsProcessInBinding(processname, whiteList, defaultAllowed);
            }
            else if (!string.IsNullOrWhiteSpace(blackList))
            {
                return !ProcessHelper.IsProcessInBinding(processname, blackList, defaultAllowed);
            }
            else
            {
                return defaultAllowed;
            }
        }

        /// <summary>
        /// 寻找可用的hotkeyId
        /// </summary>
        /// <returns></returns>
        public int FindUseableHotkeyId()
        {
            // Linear scan from 9100 for the first free id; with 9100 and 9101 taken and 9102 free
            // it returns 9102, even when 9103 is in use.
            var keyId = ACTION_HOTKEY_START;
            while (_registeredHotkeys.Any(x => x.Key == keyId))
            {
                keyId++;
            }
            return keyId;
        }

        public void UpdateActionHotkeys()
        {
            if (_actionHotKeyItems.HasData())
            {
                // Each item is either attached to the slot for its key combination or detached
                // from every action slot, depending on the current process.
                foreach (var item in _actionHotKeyItems)
                {
                    if (IsHotkeyValidForCurrentProcess(item))
                    {
                        var actionItem = _dataService.GetActionById(item.ActionId);
                        RegisterActionHotkey(item);
                    }
                    else
                    {
                        //从hotkey列表中移除
                        foreach (var kv in _registeredHotkeys)
                        {
                            if (kv.Key >= ACTION_HOTKEY_START)
                            {
                                // Safe to dereference Value here, since ids at or above
                                // ACTION_HOTKEY_START always hold a RegisteredHotkeyItem.
                                if (kv.Value.ActionHotKeyItems.Contains(item))
                                {
                                    kv.Value.ActionHotKeyItems.Remove(item);//从列表中移除当前item
                                }
                            }
                        }
                    }
                }
                //移除键值对
                foreach (var hotkeyId in _registeredHotkeys.Keys.Where(x => x >= ACTION_HOTKEY_START).ToList())
                {
                    if (!_registeredHotkeys[hotkeyId].ActionHotKeyItems.HasData())//释放值中不包含任何action
                    {
                        ReleaseHotkey(hotkeyId);
                    }
                }
            }
        }

        /// <summary>
        /// 注册指定action的热键
        /// </summary>
        /// <param name="item"></param>
        private void RegisterActionHotkey(ActionHotKeyItem item)
        {
            // Reuses an existing action slot with the same key data, so several actions on one
            // combination share one Windows registration and one id.
            var registeredItem = _registeredHotkeys.Values.FirstOrDefault(x => x != null && x.HotkeyId >= ACTION_HOTKEY_START && x.KeyData == item.Keys);

            if (registeredItem == null)
            {
                var idx = FindUseableHotkeyId();
                registeredItem = new RegisteredHotkeyItem(item.Keys, idx, new[] { item });
                // The slot is recorded even if the RegisterHotkey call below fails, which then
                // only shows a warning.
                _registeredHotkeys[idx] = registeredItem;
                RegisterHotkey(item.Keys, idx);
            }
            else
            {
                // Skips an item already in the slot, so repeated process changes add no
                // duplicates.
                if (!registeredItem.ActionHotKeyItems.Contains(item))
                {
                    registeredItem.ActionHotKeyItems.Add(item);
                }
            }
        }




        private void RegisterFuncHotkey(string keys, int keyId)
        {
            if (!string.IsNullOrEmpty(keys))
            {
                if (RegisterHotkey(keys, keyId))
                {
                    // Dictionary.Add throws on a duplicate key, so an id already present is left
                    // as it is.
                    if (!_registeredHotkeys.ContainsKey(keyId))
                    {
                        _registeredHotkeys.Add(keyId, null);
                    }
                }
                else
                {
                    FailedHotkeys.Add(keys);
                }
            }
        }
        /// <summary>
        /// Keys are stored as decimal "modifiers|virtualKey"; for example "3|65" gives fsModifiers
        /// 3 and vk 65. Any other number of '|' parts warns and returns false, and a non-numeric
        /// part throws in Convert and is caught below.
        /// </summary>
        private bool RegisterHotkey(string keys, int id)
        {
            if (string.IsNullOrEmpty(keys)) return false;
            var strings = keys.Split('|');
            if (strings.Length != 2)
            {
                AppHelper.ShowWarning("快捷键参数不正确！");
                return false;
            }
            try
            {
                var fsModifiers = Convert.ToUInt32(strings[0], CultureInfo.InvariantCulture);
                var vk = Convert.ToUInt32(strings[1], CultureInfo.InvariantCulture);
                // Every registration and unregistration uses this one window's handle, so ids need
                // only be unique for this window.
                var wih = new WindowInteropHelper(_mainWindow);

                if (!NativeMethods.RegisterHotKey(wih.Handle, id, fsModifiers, vk))
                {
                    AppHelper.ShowWarning($"注册快捷键失败：{Hotkey.DataToString(keys)}");
                    return false;
                }
            }catch(Exception ex)
            {
                AppHelper.ShowWarning($"注册快捷键失败：{Hotkey.DataToString(keys)} 异常：{ex.Message}");
                return false;
            }
            return true;
        }

        private void CreateHook()
        {
            // One hook per instance; a second AddHook would dispatch each WM_HOTKEY twice.
            if (_source != null) return;

            var wih = new WindowInteropHelper(_mainWindow);
            // FromHwnd returns null when no HwndSource exists for the handle, so SetupHotkeys must
            // run after the main window's source has been created.
            _source = HwndSource.FromHwnd(wih.Handle);
            _source.AddHook(HwndHook);
           
        }

        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_HOTKEY_MSG_ID)
            {
                // For WM_HOTKEY, wParam carries the id given to RegisterHotKey; marking it handled
                // stops later hooks from processing it.
                handled = ProcessHotkeyAction(wParam.ToInt32());
            }
            else
            {
                handled = false;
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// 处理指定的热键
        /// </summary>
        /// <param name="hotkeyId"></param>
        /// <returns>true表示处理过了，否则未处理过</returns>
        private bool ProcessHotkeyAction(int hotkeyId)
        {

            // Fixed ids run their function whether or not popups are enabled, except the panel
            // trigger, which is swallowed while they are disabled.
            switch (hotkeyId)
            {
                case PANEL_TRIGGER_KEY_ID:
                    if (_popupState.IsEnabled)
                    {
                        _popupMgr.TriggerPopupByKeyboard();
                    }
                    return true;
                case PAUSE_POPUP_KEYID:
                    _appServer.TogglePause();
                    return true;
                case APP_START_VOICE_INPUT:
                    _appServer.StartVoiceInput();
                    return true;
                case CLOSE_FLOAT_ACTIONS:
                    _appServer.CloseAllFloatWindow();
                    return true;
                case CANCEL_RUNNING_TASKS:
                    _appServer.StopAllRunningAction();
                    return true;
                case RELOAD_MOUSE_HOOK:
                    _appServer.RequestReinstallHook();
                    return true;
                case SHOW_SEARCH:
                    _appServer.ShowSearchWindow();
                    return true;
                case REPEAT_LAST:
                    _appServer.RunLastAction(ActionTrigger.Hotkey);
                    return true;
                case DASHBOARD_WINDOW:
                    _appServer.ShowDashboardWindow();
                    return true;
                case TOGGLE_TEXT_FLOAT_WINDOW:
                    _appServer.ToggleTextFloatWindow();
                    return true;
                case OPEN_SETTINGS:
                    AppWindowManager.ShowSettingsWindow(default(SettingPageId?));
                    return true;
                case OPEN_EXESETTINGS:
                    AppState.MainWindow.ShowExeSettingsWindow();
                    return true;
                default:
                    // Any other id is an action slot, which runs only while popups are enabled;
                    // otherwise the message is reported as unhandled.
                    if (_popupState.IsEnabled)
                    {
                        if (ExecuteActionHotkey(hotkeyId))
                        {
                            return true;
                        }
                    }
                    return false;
            }
        }



        private bool ExecuteActionHotkey(int hotkeyId)
        {
            // Unknown ids show a warning and still count as handled; known ids with no items are
            // reported unhandled.
            if (_registeredHotkeys.TryGetValue(hotkeyId, out var registeredHotkeyItem))
            {
                if (registeredHotkeyItem == null || !registeredHotkeyItem.ActionHotKeyItems.HasData()) return false;
                // An item bound to the current process wins; otherwise the first unbound item
                // runs. With one item bound to a given program and one unbound, the bound item
                // runs inside that program and the unbound one elsewhere.
                var hotkeyItem = registeredHotkeyItem.ActionHotKeyItems.FirstOrDefault(x => ProcessHelper.IsProcessInBinding(AppState.CurrentProcessName, x.BindingProcessName, false));
                if (hotkeyItem == null)
                {
                    hotkeyItem = registeredHotkeyItem.ActionHotKeyItems.FirstOrDefault(x => string.IsNullOrEmpty(x.BindingProcessName));
                }
                if (hotkeyItem == null) return false;
                if (!string.IsNullOrEmpty(hotkeyItem.ActionId))
                {
                    // Runs off the UI thread so waiting for key release does not block the
                    // window's message hook.
                    Task.Run(() =>
                    {
                        if (hotkeyItem.WaitKeyUp)
                        {
                            // With WaitKeyUp, polls every 20 ms until no Shift, Ctrl or Alt is
                            // held, so the action does not start while the hotkey's modifiers are
                            // down; there is no timeout.
                            while (System.Windows.Forms.Control.ModifierKeys != Keys.None)
                            {
                                Thread.Sleep(20);
                            }
                        }
                        _hub.NotifyRunAction(this, hotkeyItem.ActionId, false, false, ActionTrigger.Hotkey, false, null, "");
                    });
                    // True is returned once the task is queued, not after the action has run.
                    return true;
                }
                return false;
            }
            else
            {
                AppHelper.ShowWarning("未识别的快捷键：" + hotkeyId.ToString());
            }
            return true;
        }

        public void ReleaseHotKeys()
        {
            // Unregisters every recorded id, including action slots whose registration failed,
            // then forgets them all; an exception on one id is logged and the loop goes on.
            var wih = new WindowInteropHelper(_mainWindow);
            foreach (var kv in _registeredHotkeys)
            {
                try
                {
                    NativeMethods.UnregisterHotKey(wih.Handle, kv.Key);
                }
                catch (Exception ex)
                {
                    _logger.Warn("释放热键异常", ex);
                }
            }
            _registeredHotkeys.Clear();
        }

        private void ReleaseHotkey(int hotkeyId)
        {
            var wih = new WindowInteropHelper(_mainWindow);
            NativeMethods.UnregisterHotKey(wih.Handle, hotkeyId);
            _registeredHotkeys.Remove(hotkeyId);
        }

        /// <summary>
        /// Removes only the first hotkey entry for the action from the stored settings, saves them
        /// and announces a settings change through the hub; when no entry exists nothing is saved
        /// or announced.
        /// </summary>
        public void DeleteActionHotkey(ActionItem action)
        {
            var hotkeySettings = HotKeySettings.FromData(_dataService.Settings.HotKeysData);
            // Gives the parsed settings a list when they have no data, so the lookup and Remove
            // below have a list to work on.
            if (!hotkeySettings.ActionHotkeys.HasData())
            {
                hotkeySettings.ActionHotkeys = new List<ActionHotKeyItem>();
            }
            var item = hotkeySettings.ActionHotkeys.FirstOrDefault(x => x.ActionId == action.Id);
            if (item != null)
            {
                hotkeySettings.ActionHotkeys.Remove(item);
            }
            else
            {
                return;
            }
            _dataService.Settings.HotKeysData = hotkeySettings.ToData();
            _dataService.TriggerSaveSettings();
            _hub.NotifyUserSettingsChange(this);
        }
    }
}
