using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quicker.ScreenSelectLib.RectDetect;

namespace Quicker.ScreenSelectLib.Tools
{
    /// <summary>
    /// Finds the window and the control under a screen point. The visible top-level windows are
    /// listed once, top-most first, when it is built; the selector's own window is left out.
    /// </summary>
    internal class SmartBoundaryDetection : IRectDetector
    {
        private readonly ScreenProperties _screenProperties;
        private readonly List<RectInfo> _windows = new List<RectInfo>();

        public SmartBoundaryDetection(ScreenProperties screenProperties, IntPtr excludeHandle)
        {
            _screenProperties = screenProperties;
            var excludeRoot = NativeMethods.GetRootWindow(excludeHandle);
            NativeMethods.EnumWindows((hWnd, lParam) =>
            {
                if (hWnd != excludeHandle && hWnd != excludeRoot && NativeMethods.IsWindowVisible(hWnd)
                    && NativeMethods.GetWindowRect(hWnd, out var rect) && rect.width > 0 && rect.height > 0)
                {
                    _windows.Add(new RectInfo { Handle = hWnd, Rect = new Rectangle(rect.left, rect.top, rect.width, rect.height) });
                }
                return true;
            }, IntPtr.Zero);
        }

        public RectInfo GetElementByLocation(Point point)
        {
            return _windows.FirstOrDefault(w => w.Rect.Contains(point));
        }

        public IntPtr GetTopElement(int x, int y)
        {
            return GetElementByLocation(new Point(x, y))?.Handle ?? IntPtr.Zero;
        }

        /// <summary>
        /// The smallest visible descendant of hwnd that holds the point (the deeper one of equal
        /// size), or hwnd itself.
        /// </summary>
        public IntPtr GetCursorElement(IntPtr hwnd, int x, int y)
        {
            var found = hwnd;
            var foundArea = long.MaxValue;
            NativeMethods.EnumChildWindows(hwnd, (hWnd, lParam) =>
            {
                if (NativeMethods.IsWindowVisible(hWnd) && NativeMethods.GetWindowRect(hWnd, out var rect)
                    && new Rectangle(rect.left, rect.top, rect.width, rect.height).Contains(x, y)
                    && (long)rect.width * rect.height <= foundArea)
                {
                    found = hWnd;
                    foundArea = (long)rect.width * rect.height;
                }
                return true;
            }, IntPtr.Zero);
            return found;
        }
    }
}
