using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Quicker.Domain.Actions.Runtime;
using Quicker.Domain.Messages;
using Quicker.Utilities;
using Quicker.Utilities._3rd;
using Quicker.Utilities.Pinyin;
using Quicker.View;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// The app's functions that hotkeys, the push client and the windows reach: running actions,
    /// pausing the popup and opening the app's windows.
    /// </summary>
    public class AppServer
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly DataService _dataService;
        private readonly ITinyMessengerHub _hub;
        private readonly PopupState _popupState;
        private readonly PopupMgr _popupMgr;
        private readonly ActionEngine _engine = new ActionEngine();
        private string _lastActionId;

        public AppServer(DataService dataService, ITinyMessengerHub hub, PopupState popupState, PopupMgr popupMgr)
        {
            _dataService = dataService;
            _hub = hub;
            _popupState = popupState;
            _popupMgr = popupMgr;
            _hub.Subscribe<RunActionMessage>(OnRunAction);
        }

        private void OnRunAction(RunActionMessage msg)
        {
            ExecuteActionByIdOrName(msg.ActionIdOrName, msg.Match, msg.CloseWhenComplete, msg.WaitFinish,
                msg.HandleReturnValue, msg.InitValue, msg.Trigger);
        }

        /// <summary>
        /// Finds the stored action by id, else by title, and runs it with the input value. With
        /// returnActionContext the call waits for the run and returns its context; otherwise the
        /// run goes on in the background and the context is null. An unknown action returns false
        /// and a context with its error.
        /// </summary>
        public (bool, ActionContext) ExecuteActionByIdOrName(string actionIdOrName, IMatchResult match, bool closeWhenComplete,
            bool returnActionContext, bool handleReturnValue, string initValue, ActionTrigger trigger)
        {
            var action = _dataService.GetActionById(actionIdOrName) ?? _dataService.GetActionByTitle(actionIdOrName);
            if (action == null)
            {
                var ctx = new ActionContext { ActionId = actionIdOrName, Trigger = trigger, InputValue = initValue };
                ctx.SetError("未找到功能：" + actionIdOrName);
                if (handleReturnValue) HandleReturnValue(ctx);
                return (false, ctx);
            }

            _lastActionId = action.Id;
            var task = Task.Run(() =>
            {
                var ctx = _engine.Run(action, initValue, trigger);
                if (handleReturnValue) HandleReturnValue(ctx);
                if (closeWhenComplete) _popupMgr?.ClosePopup();
                return ctx;
            });
            if (!returnActionContext)
            {
                return (true, null);
            }
            var result = task.Result;
            return (!result.ReturnError, result);
        }

        private static void HandleReturnValue(ActionContext ctx)
        {
            if (ctx.ReturnError)
            {
                AppHelper.ShowWarning(ctx.ErrorMessage, false);
            }
            else if (!string.IsNullOrEmpty(ctx.ReturnResult))
            {
                AppHelper.ShowInformation(ctx.ReturnResult, false);
            }
        }

        /// <summary>
        /// Runs the action that ran last again; without one, says so.
        /// </summary>
        public void RunLastAction(ActionTrigger trigger)
        {
            if (string.IsNullOrEmpty(_lastActionId))
            {
                AppHelper.ShowWarning("还没有运行过功能。", false);
                return;
            }
            ExecuteActionByIdOrName(_lastActionId, null, false, false, true, string.Empty, trigger);
        }

        public string LastActionId => _lastActionId;

        public int RunningActionCount => _engine.RunningCount;

        public void StopAllRunningAction()
        {
            _engine.StopAll();
        }

        /// <summary>
        /// Pauses the popup, or resumes it when paused.
        /// </summary>
        public void TogglePause()
        {
            _popupState.IsEnabled = !_popupState.IsEnabled;
            AppHelper.ShowInformation(_popupState.IsEnabled ? "已恢复弹出面板。" : "已暂停弹出面板。", false);
        }

        public void ShowSearchWindow()
        {
            AppWindowManager.ShowSearchWindow();
        }

        public void ShowDashboardWindow()
        {
            AppWindowManager.ShowDashboardWindow();
        }

        public void ToggleTextFloatWindow()
        {
            AppState.TextFloatPanelMgr?.Toggle();
        }

        public void CloseAllFloatWindow()
        {
            AppState.TextFloatPanelMgr?.CloseAll();
        }

        /// <summary>
        /// Plain stand-in: voice input is not part of this program; the user is told so.
        /// </summary>
        public void StartVoiceInput()
        {
            AppHelper.ShowInformation("此版本不含语音输入。", false);
        }

        /// <summary>
        /// Plain stand-in: the mouse hook is not part of this program, so there is no hook to
        /// reinstall; the user is told so.
        /// </summary>
        public void RequestReinstallHook()
        {
            _logger.Info("请求重新安装鼠标钩子");
            AppHelper.ShowInformation("此版本不含鼠标钩子，无需重新安装。", false);
        }
    }
}
