using System.Runtime.InteropServices;

namespace Quicker.ScreenSelectLib.NativeStructs
{
    /// <summary>
    /// Win32 RECT: left, top, right and bottom edges in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public int width => right - left;

        public int height => bottom - top;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// The monitor's rectangle and its horizontal DPI.
    /// </summary>
    internal struct MonitorInformation
    {
        public RECT rcMonitor;
        public uint dpiX;
    }
}
