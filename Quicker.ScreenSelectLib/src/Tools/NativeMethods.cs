using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using Quicker.ScreenSelectLib.NativeStructs;

namespace Quicker.ScreenSelectLib.Tools
{
    /// <summary>
    /// The Win32 calls of the screen selector. On Linux, Mono's dllmap sends them to the X11
    /// stand-in in stubs/NativeWin32.
    /// </summary>
    internal static class NativeMethods
    {
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020,
            CAPTUREBLT = 0x40000000
        }

        private const uint GA_ROOT = 2;
        private const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr hWnd, int dwAttribute, out RECT pvAttribute, int cbAttribute);

        public static Point GetCurrentMousePosition()
        {
            GetCursorPos(out var point);
            return new Point(point.x, point.y);
        }

        public static IntPtr GetRootWindow(IntPtr hWnd)
        {
            return GetAncestor(hWnd, GA_ROOT);
        }

        /// <summary>
        /// The window's visible frame (DWM extended frame bounds); the full window rectangle when DWM
        /// does not answer.
        /// </summary>
        public static Rectangle GetWindowRectWithoutInvisibleBorder(IntPtr hWnd)
        {
            if (DwmGetWindowAttribute(hWnd, DWMWA_EXTENDED_FRAME_BOUNDS, out var rect, Marshal.SizeOf(typeof(RECT))) != 0)
            {
                GetWindowRect(hWnd, out rect);
            }
            return new Rectangle(rect.left, rect.top, rect.width, rect.height);
        }

        public static string GetProcessNameFromPid(uint pid)
        {
            try
            {
                using (var process = Process.GetProcessById((int)pid))
                {
                    return process.ProcessName;
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
