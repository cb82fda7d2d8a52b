/*
 * Tracks one press-and-drag gesture for the mouse hook. Start records the target window info,
 * screen and start point and timestamps the session, LogPoint collects the trail of points, and
 * EndSession clears it all. Whether a session is active is read only from the private MouseState,
 * so a button must be captured with CaptureButtonDown for IsInSession to report true; calling
 * Start alone does not mark a session. Points is the only state touched under a lock, and only by
 * ResetPoints and LogPoint.
 */
using log4net;
using Quicker.Domain.Extensions;
using Quicker.Domain.PowerMouse;
using Quicker.Utilities.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Quicker.Domain.Mouse
{
    /// <summary>
    /// MouseHook的Session,每个屏幕鼠标同时只存在一个Session
    /// </summary>
    public class MouseSession
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Records which buttons this session has captured; every button query below delegates to
        /// it, and EndSession resets it.
        /// </summary>
        private readonly MouseState _mouseState = new MouseState("Session");
        /// <summary>
        /// 此会话产生的鼠标动作
        /// </summary>
        public MouseAction MouseAction { get; set; }
        /// <summary>
        /// 会话开始后tick数量
        /// </summary>
        private int _sessionStartTicks;

        /// <summary>
        /// 鼠标按下会话开始时的目标窗口信息
        /// </summary>
        public PointTargetInfo PointTargetInfo { get; private set; }

        /// <summary>
        /// 会话开始时鼠标所在的显示器
        /// </summary>
        public Screen Screen { get; private set; }
        /// <summary>
        /// 会话开始时鼠标所在的位置
        /// </summary>
        public Point StartPoint { get; private set; }

        /// <summary>
        /// 在此会话中是否触发过键盘动作？
        /// </summary>
        public bool KeyboardActionTriggered { get; set; }

        /// <summary>
        /// 鼠标按键按下后轨迹经过的点
        /// </summary>
        public IList<Point> Points { get; set; } = new List<Point>(500);

        /// <summary>
        /// Lock object used only by ResetPoints and LogPoint around Points.
        /// </summary>
        object _lockObjForPoints = new object();

        /// <summary>
        /// 是否恢复鼠标按下状态
        /// </summary>
        public bool ShouldRestoreMouseDown { get; set; } = false;

        /// <summary>
        /// 恢复的鼠标按键
        /// </summary>
        public MouseButtons? RestoringMouseDownButton { get; set; }

        /// <summary>
        /// 启动一个Session
        /// </summary>
        public void Start(PointTargetInfo pointTargetInfo, Screen screen)
        {
            // A button still held means the previous gesture never ended, so it is closed first;
            // otherwise its captured buttons, action and points would carry into the new session.
            if (IsInSession())
            {
                _logger.Warn("MouseSession还没有结束的时候开始了新Session");
                this.EndSession();
            }

            // Clears the trail even when no session was active, for example points logged after a
            // previous EndSession.
            ResetPoints();
            // Zero marks "not started" in ElapsedTicks; TickCount can be zero or wrap, in which
            // case elapsed time is read incorrectly.
            _sessionStartTicks = Environment.TickCount;
            PointTargetInfo = pointTargetInfo;
            this.Screen = screen;
            // StartPoint is not cleared by ClearTask, so it keeps the last session's value after
            // that session ends.
            StartPoint = pointTargetInfo.Point;
        }

        /// <summary>
        /// Forgets captured buttons first, then clears the per-session data through ClearTask.
        /// </summary>
        public void EndSession()
        {
            _mouseState.Reset();
            ClearTask();
        }


        /// <summary>
        /// Clears per-session data but leaves captured buttons, so IsInSession can still be true
        /// afterwards; StartPoint, ShouldRestoreMouseDown and RestoringMouseDownButton are not
        /// reset here.
        /// </summary>
        public void ClearTask()
        {
            _sessionStartTicks = 0;
            MouseAction = null;
            PointTargetInfo = null;
            Screen = null;
            this.KeyboardActionTriggered = false;
            ResetPoints();
        }

        /// <summary>
        /// 会话开始后经过的tick数量
        /// </summary>
        /// <returns>-1表示还未开始,其它数字为毫秒数</returns>
        public int ElapsedTicks()
        {
            if (_sessionStartTicks == 0) return -1;
            // Example: a start at TickCount 10000 read at 10250 gives 250 ms.
            return Environment.TickCount - _sessionStartTicks;
        }

        public void ResetPoints()
        {
            lock (_lockObjForPoints)
            {
                if (Points.HasData()) Points.Clear();
            }
        }

        public bool IsInSession()
        {
            // Session state comes only from captured buttons, not from whether Start was called.
            return _mouseState.IsAnyButtonDown();
        }

        /// <summary>
        /// 添加经过的点
        /// 两个点位置相差不超过3像素就不会被添加
        /// </summary>
        /// <param name="point"></param>
        /// <returns>true表示添加成功，false遗漏</returns>
        public bool LogPoint(Point point)
        {
            lock (_lockObjForPoints)
            {
                // The first point is always kept; later ones only when X or Y differs by more than
                // 3 pixels from the last kept point. After (100,100), (103,102) is dropped but
                // (104,100) is kept.
                if (Points.Count == 0 || (Math.Abs(Points.Last().X - point.X) > 3 ||
                                          Math.Abs(Points.Last().Y - point.Y) > 3))
                {
                    Points.Add(point);
                    return true;
                }
                
            }
            return false;
        }

        public int GetCapturedButtonCount()
        {
            return _mouseState.DownButtonCount();
        }

        public MouseButtons? GetCapturedButton()
        {
            return _mouseState.GetDownButton();
        }

        public void CaptureButtonDown(MouseButtons button)
        {
            _mouseState.ButtonDown(button);
        }

        /// <summary>
        /// 此按钮是否已经被Capture
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool IsButtonCaptured(MouseButtons button)
        {
            return _mouseState.IsButtonDown(button);
        }

        public void ReleaseButton(MouseButtons button)
        {
            _mouseState.ButtonUp(button);
        }

        /// <summary>
        /// 除了button外是否还有其它几个按钮按下
        /// </summary>
        /// <param name="button">当前弹起的按键</param>
        /// <returns></returns>
        public bool IsOtherButtonCaptured(MouseButtons? button)
        {
            return _mouseState.IsOtherButtonDown(button);
        }

    }
}
