using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Quicker.Utilities
{
    public static class IconExtensions
    {
        /// <summary>
        /// The icon as a frozen WPF image.
        /// </summary>
        public static ImageSource IconToImageSource(this Icon icon)
        {
            var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
    }
}
