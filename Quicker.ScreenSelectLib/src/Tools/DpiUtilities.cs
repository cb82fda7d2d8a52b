using System;
using System.Drawing;

namespace Quicker.ScreenSelectLib.Tools
{
    /// <summary>
    /// Scale factor against 96 DPI on each axis.
    /// </summary>
    public class DpiScale
    {
        public DpiScale(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    internal static class DpiUtilities
    {
        private static DpiScale _systemScale;

        /// <summary>
        /// The system DPI scale, read once from the screen's device context.
        /// </summary>
        public static DpiScale GetSystemScale()
        {
            if (_systemScale == null)
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    _systemScale = new DpiScale(graphics.DpiX / 96D, graphics.DpiY / 96D);
                }
            }
            return _systemScale;
        }
    }
}
