using System;
using System.Drawing;
using System.Windows.Forms;
using Quicker.ScreenSelectLib.NativeStructs;

namespace Quicker.ScreenSelectLib.Tools
{
    /// <summary>
    /// Answers which monitor holds a screen point, with its bounds and DPI.
    /// </summary>
    internal class ScreenProperties
    {
        public MonitorInformation GetMonitorInformation(Point point)
        {
            var bounds = Screen.FromPoint(point).Bounds;
            return new MonitorInformation
            {
                rcMonitor = new RECT { left = bounds.Left, top = bounds.Top, right = bounds.Right, bottom = bounds.Bottom },
                dpiX = (uint)Math.Round(96 * DpiUtilities.GetSystemScale().X)
            };
        }
    }
}
