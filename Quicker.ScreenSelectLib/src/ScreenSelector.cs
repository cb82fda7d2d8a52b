using System.Drawing;
using System.Windows.Forms;

namespace Quicker.ScreenSelectLib
{
    /// <summary>
    /// Screen selector
    /// </summary>
    public static class ScreenSelector
    {
        /// <summary>
        /// Indicates whether the current screen selector is in use. If true, it is busy and will return failure.
        /// </summary>
        public static bool IsWorking { get; private set; }

        /// <summary>
        /// Select screen in full screen mode to obtain information such as color, coordinates, and image.
        /// </summary>
        /// <param name="selectType"></param>
        /// <param name="returnImage">If the value is true, the image is returned and the color and coordinates are not obtained. Only supports obtaining images in window or rectangle mode.</param>
        /// <returns></returns>
        public static ScreenSelectResult Select(ScreenSelectType selectType, bool returnImage = false, SelectOptions options = null)
        {
            // Bitmap return is rejected for Color and Point before the busy check, so it throws
            // even while another selection runs.
            if (returnImage)
            {
                if (selectType == ScreenSelectType.Color || selectType == ScreenSelectType.Point)
                {
                    throw new System.NotSupportedException("获取坐标与颜色时不支持返回位图。");
                }
            }
            // Only one selection may run at a time; a second call returns a failed result instead
            // of opening another overlay.
            if (IsWorking)
            {
                return new ScreenSelectResult { IsSuccess = false, ErrorMessage = "ScreenSelector is working." };
            }
            try
            {
                IsWorking = true;


                var form = new SelectorForm(selectType, returnImage, options??new SelectOptions());
                form.ShowDialog();
                // SelectResult is read after Dispose; it is a plain property, so the form's value
                // is still available.
                form.Dispose();
                // Closing the form without a selection gives a failed result, not null.
                return form.SelectResult ?? new ScreenSelectResult { IsSuccess = false };
            }
            finally
            {
                // The busy flag is cleared in finally so an exception inside the dialog does not
                // block later calls.
                IsWorking = false;
            }
        }

    }

    /// <summary>
    /// The result of screen selection
    /// </summary>
    public class ScreenSelectResult
    {
        /// <summary>
        /// Get whether the selection is successful
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Get image
        /// </summary>
        public Bitmap Image { get; set; }
        /// <summary>
        /// Get rectangle area
        /// </summary>
        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Get the point location when the mouse button is pressed
        /// </summary>
        public Point MouseDownPoint { get; set; }

        /// <summary>
        /// Get the mouse position when the button is released
        /// </summary>
        public Point MouseUpPoint { get; set; }
        /// <summary>
        /// Get the color at the point
        /// </summary>
        public Color PointColor { get; set; }
        /// <summary>
        /// Get the window handle under the mouse
        /// </summary>
        public nint WindowHandle { get; set; }
        /// <summary>
        /// Get the control handle under the mouse
        /// </summary>
        public nint ControlHandle { get; set; }

        /// <summary>
        /// If the acquisition fails, this value will be a string.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
