using System;
using System.Drawing;
using System.Windows.Forms;
using Quicker.ScreenSelectLib.Processors;
using Quicker.ScreenSelectLib.Tools;

namespace Quicker.ScreenSelectLib
{
    /// <summary>
    /// Borderless top-most overlay over the whole virtual screen. It shows a screenshot taken before
    /// it opens, hands the input to the processor of the select type and draws the magnifier and
    /// the highlighted area.
    /// </summary>
    public class SelectorForm : Form
    {
        private readonly bool _returnImage;
        private readonly ProcessorBase _processor;
        private readonly MagnifierDrawer _magnifierDrawer;
        private readonly HighlightAreaDrawer _highlightAreaDrawer;

        public SelectorForm(ScreenSelectType selectType, bool returnImage, SelectOptions options)
        {
            _returnImage = returnImage;
            var bounds = SystemInformation.VirtualScreen;
            BackgroundBitmap = ScreenCapture.CaptureWindowRegion(NativeMethods.GetDesktopWindow(), bounds.X, bounds.Y, bounds.Width, bounds.Height);

            Text = "ScreenSelector";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            TopMost = true;
            ShowInTaskbar = false;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

            HighlightMode = selectType == ScreenSelectType.Rectangle ? AreaHighlightMode.SpotLight : AreaHighlightMode.Border;
            _magnifierDrawer = new MagnifierDrawer(this, new ScreenProperties());
            _highlightAreaDrawer = new HighlightAreaDrawer(this);
            switch (selectType)
            {
                case ScreenSelectType.Window:
                    _processor = new WindowPickerProcessor(this, options, WindowDetectLevel.TheWindow);
                    break;
                case ScreenSelectType.Control:
                    _processor = new WindowPickerProcessor(this, options, WindowDetectLevel.Control);
                    break;
                case ScreenSelectType.Rectangle:
                    _processor = new RectanglePickerProcessor(this);
                    break;
                default:
                    _processor = new PointAndColorPickerProcessor(this);
                    break;
            }
        }

        public ScreenSelectResult SelectResult { get; private set; }

        /// <summary>
        /// The screen as it was before the overlay opened, in form coordinates.
        /// </summary>
        public Bitmap BackgroundBitmap { get; }

        public AreaHighlightMode HighlightMode { get; set; }

        public Color HighlightBorderColor { get; set; } = Color.FromArgb(255, 60, 127, 177);

        public int HighlightBorderWidth { get; set; } = 2;

        public string MagnifierHintText { get; set; } = "";

        public string SelectAreaHintText { get; set; } = "";

        public bool ShowMagnifier { get; set; }

        public bool ShowHighlightArea { get; set; }

        public bool ShowControlRoundButton { get; set; }

        public bool UseHexColorValue { get; set; }

        /// <summary>
        /// Keeps the result, with the selected part of the screenshot when an image was asked for,
        /// and closes the overlay when close is true.
        /// </summary>
        public void SetResult(ScreenSelectResult result, bool close)
        {
            if (_returnImage && result.IsSuccess)
            {
                result.Image = ScreenCapture.CaptureBitmapFromImage(BackgroundBitmap, RectangleToClient(result.Rectangle), DpiUtilities.GetSystemScale());
            }
            SelectResult = result;
            if (close)
            {
                Close();
            }
        }

        public void SetCursor(Cursor cursor)
        {
            Cursor = cursor;
        }

        /// <summary>
        /// The screenshot's colour under the cursor.
        /// </summary>
        public Color GetCurrentPositionColor()
        {
            var point = PointToClient(Cursor.Position);
            if (point.X < 0 || point.Y < 0 || point.X >= BackgroundBitmap.Width || point.Y >= BackgroundBitmap.Height)
            {
                return Color.Empty;
            }
            return Color.FromArgb(255, BackgroundBitmap.GetPixel(point.X, point.Y));
        }

        /// <summary>
        /// Highlights a screen rectangle with the hint text; may be called from any thread.
        /// </summary>
        public void UpdateHighlightArea(Rectangle screenRect, string hintText)
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new Action(() => UpdateHighlightArea(screenRect, hintText)));
                }
                return;
            }
            if (IsDisposed)
            {
                return;
            }
            SelectAreaHintText = hintText;
            _highlightAreaDrawer.Update(RectangleToClient(screenRect));
        }

        public void InvalidateWithMargin(Rectangle rect, int margin)
        {
            rect.Inflate(margin, margin);
            Invalidate(rect);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _processor.Prepare();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Activate();
            if (ShowMagnifier)
            {
                _magnifierDrawer.Update(PointToClient(Cursor.Position));
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(BackgroundBitmap, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
            if (ShowHighlightArea)
            {
                _highlightAreaDrawer.Draw(e);
            }
            if (ShowMagnifier)
            {
                _magnifierDrawer.Draw(e, ShowHighlightArea ? _highlightAreaDrawer.HighlightRect : Rectangle.Empty);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!_processor.OnMouseDown(e))
            {
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!_processor.OnMouseUp(e))
            {
                base.OnMouseUp(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (ShowMagnifier)
            {
                _magnifierDrawer.Update(e.Location);
            }
            if (!_processor.OnMouseMove(e))
            {
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!_processor.OnMouseWheel(e))
            {
                base.OnMouseWheel(e);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (!_processor.OnMouseDoubleClick(e))
            {
                base.OnMouseDoubleClick(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (_processor.OnKeyDown(e))
            {
                return;
            }
            // Esc closes without a result, which the selector reports as a failure.
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (!_processor.OnKeyUp(e))
            {
                base.OnKeyUp(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _processor.Dispose();
                _magnifierDrawer.Dispose();
                _highlightAreaDrawer.Dispose();
                BackgroundBitmap?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
