/*
 * Plain data holder for a window handle with its bounding rectangle, parent handle and child
 * handles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Quicker.ScreenSelectLib.RectDetect
{
    public class RectInfo
    {
        public IntPtr Handle { get; set; }

        public Rectangle Rect { get; set; }

        public IntPtr Parent { get; set; }

        public IList<IntPtr> Children { get; set; }
    }
}
