/*
 * Lets the user pick a window or control under the mouse on the selector form. Prepare builds a
 * SmartBoundaryDetection on a background task and sets a ready flag, and mouse moves do nothing
 * before that. Each move asks the detector for the top element under the cursor and maps it by the
 * detect level to itself, its root window or a child control. It then highlights that window's
 * rectangle with its process name. A left click, Enter or Space builds the result from the last
 * highlighted handles and rectangle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Quicker.ScreenSelectLib.Tools;

namespace Quicker.ScreenSelectLib.Processors
{
	/// <summary>
	/// Chooses how the element under the cursor is mapped before highlighting; TheWindow keeps it
	/// unchanged because UpdateDetect's switch has no case for it.
	/// </summary>
	public enum WindowDetectLevel
	{
		TheWindow, RootWindowOfSameProcess, RootWindow, Control
	}

    public class WindowPickerProcessor : ProcessorBase
    {
        private readonly WindowDetectLevel _detectLevel;

		/// <summary>
		/// Last top element returned by the detector; DoSelection treats zero as no selection.
		/// </summary>
		private IntPtr _prevHwnd = IntPtr.Zero;
		private Rectangle _lastHWndRect = Rectangle.Empty;
		/// <summary>
		/// Handle currently highlighted, after mapping by the detect level; it lets repeated
		/// updates for the same handle be skipped.
		/// </summary>
		private IntPtr _prevDetectHWnd = IntPtr.Zero;
		private bool _includeInvisibleBorder;
		/// <summary>
		/// Set on the background task only after _detector is assigned, so UpdateDetect never
		/// touches a null detector.
		/// </summary>
		private bool _isDetectorReady;
		private SmartBoundaryDetection _detector;


        public WindowPickerProcessor(SelectorForm form, SelectOptions options, WindowDetectLevel detectLevel) : base(form)
		{
			_detectLevel = detectLevel;
			_includeInvisibleBorder = options?.IncludeWindowInvisibleBorder ?? false;
		}

		public override void Prepare()
		{
			base.Prepare();
			SelectorForm.ShowMagnifier = false;
			SelectorForm.ShowHighlightArea = true;
			SelectorForm.SetCursor(Cursors.Hand);

		    // Handle is read here on the calling thread, before the task starts, and is passed
		    // into the detector.
		    var handle = SelectorForm.Handle;
			Task.Run(() =>
			{
				_detector = new SmartBoundaryDetection(new ScreenProperties(), handle);
				_isDetectorReady = true;
				// Highlights the window under the cursor at once, without waiting for the next
				// mouse move.
				UpdateDetect();
			});
		}

		public override bool OnMouseMove(MouseEventArgs e)
		{
			UpdateDetect();

			return false;
		}

		public override bool OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DoSelection();
			}
			return base.OnMouseDown(e);
		}

		public override bool OnKeyDown(KeyEventArgs e)
		{
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                DoSelection();
            }
            return base.OnKeyDown(e);
		}

		#region Private Methods

        private void UpdateDetect()
        {
	        if (!_isDetectorReady)
		        return;

			var mousePos = NativeMethods.GetCurrentMousePosition();

			var detectHWnd = _detector.GetTopElement(mousePos.X, mousePos.Y);
	        // Only a new top element runs the level mapping below.
	        if (detectHWnd != _prevHwnd)
	        {
		        _prevHwnd = detectHWnd;
				var hWnd = detectHWnd;
				switch (_detectLevel)
				{
					case WindowDetectLevel.RootWindowOfSameProcess:
						hWnd = GetRootWindow(detectHWnd, true);
						break;
					case WindowDetectLevel.RootWindow:
						hWnd = GetRootWindow(detectHWnd, false);
						break;
					case WindowDetectLevel.Control:
						hWnd = GetChildWindow(detectHWnd, mousePos);
						break;
				}
				UpdateDetectedWindow(hWnd);
	        }
	        else
	        {
		        // At Control level the control under the cursor can change while the top element
		        // stays the same, so the child lookup is repeated on every move.
		        if (_detectLevel == WindowDetectLevel.Control)
		        {
			        var hWnd = GetChildWindow(detectHWnd, mousePos);
			        if (hWnd != _prevDetectHWnd)
				        UpdateDetectedWindow(hWnd);
		        }
	        }
        }

		private void UpdateDetectedWindow(IntPtr detectHWnd)
		{
			// Skips the rectangle and process queries when the highlighted handle has not changed.
			if(_prevDetectHWnd == detectHWnd)
				return;
			_prevDetectHWnd = detectHWnd;
			Rectangle rect;
			if (_includeInvisibleBorder)
			{
				NativeMethods.GetWindowRect(detectHWnd, out var rct);
				rect = new Rectangle(rct.left, rct.top, rct.width, rct.height);
			}
			else
			{
				rect = NativeMethods.GetWindowRectWithoutInvisibleBorder(detectHWnd);
			}
			_lastHWndRect = rect;
			NativeMethods.GetWindowThreadProcessId(detectHWnd, out var pid);
			// "-" is shown when the process id is 0, and a null name from the lookup is shown as
			// an empty string.
			var processName = "-";
			if (pid > 0)
			{
				processName = NativeMethods.GetProcessNameFromPid(pid);
			}
			SelectorForm.UpdateHighlightArea(rect, processName ?? "");
		}

		/// <summary>
		/// Returns the root of hWnd, or hWnd itself when it is its own root or when
		/// limitSameProcess is set and the root is in another process. Example: a child in process
		/// 100 whose root is in process 200 returns the child with the limit and the root without
		/// it.
		/// </summary>
		private static IntPtr GetRootWindow(IntPtr hWnd, bool limitSameProcess)
        {
        	// 获取最后一个父窗口
			var rootHwnd = NativeMethods.GetRootWindow(hWnd);
			if (hWnd != rootHwnd)
			{
				NativeMethods.GetWindowThreadProcessId(hWnd, out var pid);
				NativeMethods.GetWindowThreadProcessId(rootHwnd, out var rootPid);

				if (rootPid == pid || !limitSameProcess)
				{
					return rootHwnd;
				}
			}
			return hWnd;
        }

		private IntPtr GetChildWindow(IntPtr hwnd, Point point)
		{
			var childrenWHnds = new List<IntPtr>();
			try
			{
				NativeMethods.EnumChildWindows(hwnd, (hWnd, lParam) =>
				{
					try
					{
						childrenWHnds.Add(hWnd);
						return true;
					}
					catch (Exception)
					{
						// ignore
						return false;
					}
				}, IntPtr.Zero);
			}
			catch (Exception)
			{
				// ignore
			}

			// The result comes only from the detector's GetCursorElement for this point within
			// hwnd.
			return _detector.GetCursorElement(hwnd, point.X, point.Y);
		}
		
		/// <summary>
		/// IsSuccess stays false until the detector has reported a nonzero top element.
		/// </summary>
		private void DoSelection()
		{
			// The handle is the highlighted window, or at Control level the top element that holds
			// the control; the rectangle is from the last highlighted window.
			var result = new ScreenSelectResult {
	            IsSuccess = _prevHwnd != IntPtr.Zero,
	            WindowHandle = _detectLevel == WindowDetectLevel.Control ? _prevHwnd : _prevDetectHWnd,
	            ControlHandle = _detectLevel == WindowDetectLevel.Control ? _prevDetectHWnd : IntPtr.Zero,
	            Rectangle = _lastHWndRect
	        };
			SelectorForm.SetResult(result, true);
		}

		#endregion
    }
}
