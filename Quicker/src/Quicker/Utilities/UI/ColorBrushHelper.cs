using System.Windows.Media;

namespace Quicker.Utilities.UI
{
    public static class ColorBrushHelper
    {
        /// <summary>
        /// A frozen solid brush of the color, usable from any thread.
        /// </summary>
        public static SolidColorBrush GetBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
