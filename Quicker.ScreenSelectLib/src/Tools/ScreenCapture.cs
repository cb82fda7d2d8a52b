/*
 * GDI and GDI+ helpers that produce bitmaps by copying a window region from its device context,
 * cropping an existing bitmap, or resizing one. CaptureBitmapFromImage crops through CropImage and
 * then stamps DPI on the result. The other methods stand alone.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Quicker.ScreenSelectLib.NativeStructs;
using CompositingQuality = System.Drawing.Drawing2D.CompositingQuality;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;

namespace Quicker.ScreenSelectLib.Tools
{
    internal static class ScreenCapture
    {
        //截取指定区域
        public static Bitmap CaptureWindowRegion(IntPtr hWnd, int x, int y, int width, int height)
        {
            // Stays null when width or height is zero or negative, so callers get null rather than
            // an empty bitmap.
            Bitmap bmp = null;
            var dpiScale = DpiUtilities.GetSystemScale();
            if (width > 0 && height > 0)
            {
                // GetWindowDC covers the whole window including its non-client area, so x and y
                // are offsets from the window's outer top-left corner.
                IntPtr hscrdc = NativeMethods.GetWindowDC(hWnd);
                bmp = new Bitmap(width, height, PixelFormat.Format32bppRgb);
                bmp.MakeTransparent();
                Graphics graph = Graphics.FromImage(bmp);
                // CAPTUREBLT makes BitBlt also copy layered windows drawn over the region.
                NativeMethods.BitBlt(graph.GetHdc(), 0, 0,
                    width, height, hscrdc, x, y, NativeMethods.TernaryRasterOperations.SRCCOPY | NativeMethods.TernaryRasterOperations.CAPTUREBLT);
                // Resolution is 96 times the system scale. For example, a scale of 1.5 gives 144
                // DPI.
                bmp.SetResolution((float)(96 * dpiScale.X), (float)(96 * dpiScale.Y));
                // The HDC from GetHdc must be released before the Graphics is disposed, and
                // ReleaseDC pairs with GetWindowDC.
                graph.ReleaseHdc();
                NativeMethods.ReleaseDC(hWnd, hscrdc);
                graph.Dispose();
            }

            return bmp;
        }

        public static Bitmap CaptureBitmapFromImage(Bitmap bmpImage, Rectangle r, DpiScale dpiScale = null)
        {
            var bitmap = CropImage(bmpImage, r);
            // Without a positive scale on both axes, the cropped bitmap keeps its default
            // resolution.
            if (dpiScale != null && dpiScale.X > 0 && dpiScale.Y > 0)
            {
                bitmap.SetResolution((float)(96 * dpiScale.X), (float)(96 * dpiScale.Y));
            }

            return bitmap;
        }

        /// <summary>
        /// 裁剪图像
        /// </summary>
        public static Bitmap CropImage(Bitmap bmpImage, Rectangle r)
        {
            try
            {
                var target = new Bitmap(r.Width, r.Height, PixelFormat.Format24bppRgb);
                using (var g = Graphics.FromImage(target))
                {
                    // Drawing at the negated origin shifts the region to the target's top-left and
                    // clips the rest. For r = (100, 50, 200, 80), source pixel (100, 50) lands at
                    // (0, 0).
                    g.DrawImage(bmpImage, -r.X, -r.Y);
                }

                return target;
            }
            catch (Exception)
            {
                throw;
            }
        }

        //调整图像大小
        public static Bitmap ResizeImage(Bitmap srcImage, int newWidth, int newHeight)
        {
            Bitmap resultImage;
            resultImage = new Bitmap(newWidth, newHeight);//新建新尺寸图像位图
            using (var resultGraphics = System.Drawing.Graphics.FromImage(resultImage))
            {
                //设置图像质量
                resultGraphics.SmoothingMode = SmoothingMode.HighQuality;
                resultGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                resultGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                //新建一个图片大小的矩形框
                Rectangle srcRec = new Rectangle(0, 0, newWidth, newHeight);

                //把源图象绘制到新矩形框大小的图象中
                resultGraphics.DrawImage(srcImage, srcRec);
            }
            return resultImage;
        }
    }
}
