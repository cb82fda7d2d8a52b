using System.Drawing;

namespace Quicker.ScreenSelectLib.Tools
{
    internal static class ColorHelper
    {
        /// <summary>
        /// "#RRGGBB" when hex, otherwise "R,G,B".
        /// </summary>
        public static string GetColorString(Color color, bool hex)
        {
            return hex ? $"#{color.R:X2}{color.G:X2}{color.B:X2}" : $"{color.R},{color.G},{color.B}";
        }
    }
}
