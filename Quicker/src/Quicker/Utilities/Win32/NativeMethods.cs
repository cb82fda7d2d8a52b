using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quicker.Utilities.Win32
{
    public static class NativeMethods
    {
        public const int WM_HOTKEY_MSG_ID = 0x0312;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(POINT point);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// The processes that have a main window.
        /// </summary>
        public static IList<Process> GetProcessesWithWindow()
        {
            return Process.GetProcesses().Where(p => p.MainWindowHandle != IntPtr.Zero).ToList();
        }

        /// <summary>
        /// The process owning a window: its name without ".exe", or its full path.
        /// </summary>
        public static string GetWindowExe(IntPtr hWnd, bool fullPath)
        {
            if (hWnd == IntPtr.Zero) return null;
            GetWindowThreadProcessId(hWnd, out var pid);
            if (pid == 0) return null;
            try
            {
                using (var p = Process.GetProcessById((int)pid))
                {
                    return fullPath ? p.MainModule?.FileName : p.ProcessName;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The program of the window under the mouse cursor: its file name ("x.exe"), or its full path.
        /// </summary>
        public static string GetHoveringExe(bool fullPath)
        {
            var path = GetCursorPos(out var pt) ? GetWindowExe(WindowFromPoint(pt), true) : null;
            return fullPath || path == null ? path : System.IO.Path.GetFileName(path);
        }
    }
}
