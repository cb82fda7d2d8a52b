/*
 * Draws a pixel magnifier beside the mouse on the selector form. A 19×13 block of the form's
 * BackgroundBitmap, centred on the last point passed to Update, is scaled up with
 * nearest-neighbour sampling into a box whose cell size follows the DPI of the monitor under that
 * point. The box is drawn with a grid, a faint cross and an outlined centre cell, and above a 100
 * px text panel showing the cursor position, a colour swatch with its value, and the form's
 * magnifier hint. Update must be called before Draw, because it sets the box position and the
 * shared pixelZoomSize that every drawing method reads. When a selection is passed in, pixels
 * outside it are dimmed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quicker.ScreenSelectLib.Tools;

namespace Quicker.ScreenSelectLib
{
    class MagnifierDrawer
    {
        private readonly SelectorForm _form;
        private readonly ScreenProperties _screenProperties;

        /// <summary>
        /// The basic size of pixel zoom at 96 DPI; it is scaled by the monitor DPI.
        /// </summary>
        const int PIXEL_ZOOM_SIZE_BASE = 9;

        /// <summary>
        /// Outline of the zoomed box, 2 px wide.
        /// </summary>
        Pen _magnifierBorderPen = new Pen(Color.FromArgb(255, 60, 127, 177), 2);
        /// <summary>
        /// Thin, semi-transparent lines that separate the zoomed cells.
        /// </summary>
        Pen _magnifierGridPen = new Pen(Color.FromArgb(100, 176, 176, 176));
        /// <summary>
        /// Edge length in screen pixels of one zoomed cell. ComputeMagnifierArea replaces the
        /// starting value of 14 on each Update, and the grid, cross and centre cell are all laid
        /// out in steps of this size.
        /// </summary>
        int pixelZoomSize = 14;
        /// <summary>
        /// Created on first use in DrawCenterCross and rebuilt whenever the cell size changes.
        /// </summary>
        Pen _magnifierCrossPen;

        //Size of the source area that is zoomed, in pixels.
        const int zoomSourceWidth = 19;
        /// <summary>
        /// Both source sizes are odd, so the target pixel has 9 columns on each side and 6 rows
        /// above and below.
        /// </summary>
        const int zoomSourceHeight = 13;

        //Text area below magnifier。
        int MagnifierOffset = 20;
        /// <summary>
        /// Height of the text panel below the box, counted in the area that Update invalidates.
        /// </summary>
        const int MagnifierTextAreaHeight = 100;
        Font _magnifierTextFont = new Font(FontFamily.GenericMonospace, 9);
        Brush _magnifierTextBgBrush = new SolidBrush(Color.FromArgb(140, Color.Black));

        /// <summary>
        /// Alpha-80 black laid over zoomed pixels that lie outside the current selection.
        /// </summary>
        Brush _overlayBrush = new SolidBrush(Color.FromArgb(80, 0, 0, 0));

        /// <summary>
        /// The previous area of the magnifier with text area.
        /// </summary>
        Rectangle _prevMagnifierWithTextRect = Rectangle.Empty;

        /// <summary>
        /// The area of a rectangular frame for drawing.
        /// </summary>
        Rectangle _magnifierRect = Rectangle.Empty;


        /// <summary>
        /// The area of a rectangular frame for drawing with text area.
        /// </summary>
        Rectangle _magnifierWithTextRect = Rectangle.Empty;


        /// <summary>
        /// Stored in form coordinates; Draw reads it to choose the source pixels.
        /// </summary>
        Point _zoomTargetPoint = Point.Empty;

        public Point ZoomTargetPoint => _zoomTargetPoint;

        public MagnifierDrawer(SelectorForm form, ScreenProperties screenProperties)
        {
            _form = form;
            _screenProperties = screenProperties;
        }


        private Rectangle ComputeMagnifierArea(Point pointInForm)
        {
            // The point is converted to screen coordinates so it can be compared with the monitor
            // bounds, but the returned rectangle stays in form coordinates.
            Point pointInScreen = _form.PointToScreen(pointInForm);
            var device = _screenProperties.GetMonitorInformation(pointInScreen);
            // A monitor at dpiX 144 gives 9 × 1.5 = 13.5, truncated to 13, so the box is 247×169
            // and 269 px tall with the text panel. At 96 DPI the cell is 9 and the box is 171×117.
            this.pixelZoomSize = (int)(PIXEL_ZOOM_SIZE_BASE * device.dpiX / 96D);
            var magnifierWidth = zoomSourceWidth * pixelZoomSize;
            var magnifierHeight = zoomSourceHeight * pixelZoomSize;
            var heightWithText = magnifierHeight + MagnifierTextAreaHeight;
            //The coordinate of mouse to screen is too close.
            bool isTooCloseScreenBottom = device.rcMonitor.bottom - pointInScreen.Y < heightWithText + MagnifierOffset;
            bool isTooCloseScreenRight = device.rcMonitor.right - pointInScreen.X < magnifierWidth + MagnifierOffset;
            // The box normally sits 20 px right of and below the cursor. If there is not enough
            // room before the monitor's right or bottom edge, it flips to the left or above. The
            // left and top edges are not checked.
            var startX = isTooCloseScreenRight ? pointInForm.X - magnifierWidth - MagnifierOffset : pointInForm.X + MagnifierOffset;
            var startY = isTooCloseScreenBottom ? pointInForm.Y - MagnifierOffset - heightWithText : pointInForm.Y + MagnifierOffset;
            return new Rectangle(startX, startY, magnifierWidth, magnifierHeight);
        }

        public void Update(Point mousePoint)
        {
            _zoomTargetPoint = mousePoint;
            _magnifierRect = ComputeMagnifierArea(_zoomTargetPoint);
            _magnifierWithTextRect = _magnifierRect;
            // The invalidated area includes the text panel, so the old panel is erased together
            // with the old box.
            _magnifierWithTextRect.Height += MagnifierTextAreaHeight;
            // The previous area is invalidated before it is replaced, so the old magnifier is
            // repainted away.
            _form.InvalidateWithMargin(_prevMagnifierWithTextRect, 10);
            _form.InvalidateWithMargin(_magnifierWithTextRect, 10);
            _prevMagnifierWithTextRect = _magnifierWithTextRect;
        }

        //When closing,release resources.
        public void Dispose()
        {
            _magnifierBorderPen?.Dispose();
            _magnifierGridPen?.Dispose();
            _magnifierCrossPen?.Dispose();
            _magnifierTextFont?.Dispose();
            _magnifierTextBgBrush?.Dispose();
            _overlayBrush?.Dispose();
        }

        public void Draw(PaintEventArgs e, Rectangle selectedRectangle)
        {
            // The source block is recomputed from the stored point on each paint rather than being
            // cached.
            Rectangle targetRect = GetZoomTargetArea(_zoomTargetPoint);

            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            graphics.CompositingQuality = CompositingQuality.HighSpeed;
            // The zoomed image and its border use high-quality smoothing and pixel offset. Both
            // are set back to None so the 1 px grid lines and outlines land on whole pixels.
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            DrawZoomedBitmap(graphics, targetRect, selectedRectangle);
            DrawMagnifierBorder(graphics);
            graphics.SmoothingMode = SmoothingMode.None;
            graphics.PixelOffsetMode = PixelOffsetMode.None;
            DrawGridLines(targetRect, graphics);
            DrawCenterCross(graphics);
            DrawCenterCell(targetRect, graphics);
            DrawTextArea(graphics);
        }

        private void DrawTextArea(Graphics graphics)
        {
            // The panel is 1 px wider than the box on each side and starts 1 px below it, so it
            // lines up with the 2 px border.
            Rectangle textAreaRect = new Rectangle(_magnifierRect.Left - 1, _magnifierRect.Bottom + 1, _magnifierRect.Width + 2, MagnifierTextAreaHeight);
            graphics.FillRectangle(_magnifierTextBgBrush, textAreaRect);


            var sf = new StringFormat { Alignment = StringAlignment.Center };

            // Cursor.Position gives live screen coordinates, not the stored form-space target
            // point.
            var position = $"{Cursor.Position.X}, {Cursor.Position.Y}";
            var positionY = textAreaRect.Top + 5;

            //position info at first
            graphics.DrawString(position, _magnifierTextFont, Brushes.White,
                textAreaRect.X + textAreaRect.Width / 2, positionY, sf);



            Color colorAtCurrentPoint = _form.GetCurrentPositionColor();
            string colorText = ColorHelper.GetColorString(colorAtCurrentPoint, _form.UseHexColorValue);
            var sizeF = graphics.MeasureString(colorText, _magnifierTextFont);
            const int padding = 10;
            const int colorRectWidth = 16;
            var width = sizeF.Width + padding + 14;
            // The swatch and its text are centred as a unit; a panel 173 px wide with a row 100 px
            // wide gives a start offset of 36.5.
            var startX = (textAreaRect.Width - width) / 2;

            // The rows are spaced 28 px apart: position, colour, then hint.
            positionY += 28;
            using (Brush brush = new SolidBrush(colorAtCurrentPoint))
            {
                graphics.FillRectangle(brush, textAreaRect.Left + startX, positionY, colorRectWidth, colorRectWidth);
            }

            graphics.DrawRectangle(Pens.White, textAreaRect.Left + startX, positionY, colorRectWidth, colorRectWidth);
            graphics.DrawString(colorText, _magnifierTextFont, Brushes.White,
                (textAreaRect.Left + startX + padding + colorRectWidth), positionY);


            positionY += 28; //ensure info two lines


            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.DrawString(_form.MagnifierHintText, _magnifierTextFont, Brushes.White,
                textAreaRect.X + textAreaRect.Width / 2, positionY, sf);
            sf.Dispose();
        }

        private void DrawCenterCell(Rectangle sourceRectangle, Graphics graphics)
        {
            // Width/2 and Height/2 pick column 9 and row 6, the middle of the 19×13 block. With a
            // cell size of 9 and the box's left edge at 100, the black outline starts at x 179 and
            // is 13 px wide. The white outline inside it is 1 px tighter, so the centre cell stays
            // visible on any colour.
            int x = _magnifierRect.Left + sourceRectangle.Width / 2 * pixelZoomSize - 2, y = _magnifierRect.Top + sourceRectangle.Height / 2 * pixelZoomSize - 2;

            graphics.DrawRectangle(Pens.Black, x, y, pixelZoomSize + 4, pixelZoomSize + 4);

            int x1 = _magnifierRect.Left + sourceRectangle.Width / 2 * pixelZoomSize - 1, y1 = _magnifierRect.Top + sourceRectangle.Height / 2 * pixelZoomSize - 1;


            graphics.DrawRectangle(Pens.White, x1, y1, pixelZoomSize + 2, pixelZoomSize + 2);
        }

        private void DrawCenterCross(Graphics graphics)
        {
            // The width is compared as an int because the cell size is an integer, so the pen is
            // rebuilt only when the DPI-derived size really changes.
            if (_magnifierCrossPen == null || (int)_magnifierCrossPen.Width != pixelZoomSize)
            {
                _magnifierCrossPen?.Dispose();
                _magnifierCrossPen = new Pen(Color.FromArgb(50, 128, 128, 128), pixelZoomSize);
            }
            // Each arm is one cell wide and stops half a cell short of the centre on each side, so
            // the cross tints the centre row and column without covering the target cell.
            int crossPointY = _magnifierRect.Top + zoomSourceHeight * pixelZoomSize / 2;
            graphics.DrawLine(_magnifierCrossPen, _magnifierRect.Left, crossPointY,
                _magnifierRect.Left + _magnifierRect.Width / 2 - pixelZoomSize / 2, crossPointY);
            graphics.DrawLine(_magnifierCrossPen,
                _magnifierRect.Left + _magnifierRect.Width / 2 + pixelZoomSize / 2, crossPointY, _magnifierRect.Right, crossPointY);

            int crossPointX = _magnifierRect.Left + zoomSourceWidth * pixelZoomSize / 2;
            graphics.DrawLine(_magnifierCrossPen, crossPointX, _magnifierRect.Top, crossPointX, _magnifierRect.Top + _magnifierRect.Height / 2 - pixelZoomSize / 2);
            graphics.DrawLine(_magnifierCrossPen, crossPointX, _magnifierRect.Top + _magnifierRect.Height / 2 + pixelZoomSize / 2, crossPointX, _magnifierRect.Bottom);
        }

        private void DrawGridLines(Rectangle sourceRectangle, Graphics graphics)
        {
            // Lines go only between cells, giving 18 vertical and 12 horizontal lines for a 19×13
            // block.
            for (int i = 1; i < sourceRectangle.Width; i++)
            {
                var x = _magnifierRect.Left + i * pixelZoomSize;
                graphics.DrawLine(_magnifierGridPen, new Point(x, _magnifierRect.Top), new Point(x, _magnifierRect.Bottom));
            }
            for (int i = 1; i < sourceRectangle.Height; i++)
            {
                var y = _magnifierRect.Top + i * pixelZoomSize;
                graphics.DrawLine(_magnifierGridPen, new Point(_magnifierRect.Left, y), new Point(_magnifierRect.Right, y));
            }
        }

        private void DrawMagnifierBorder(Graphics graphics)
        {

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.DrawRectangle(_magnifierBorderPen, _magnifierRect);
        }

        private void DrawZoomedBitmap(Graphics graphics, Rectangle sourceRectangle, Rectangle selectedRectangle)
        {
            //Original capture then zoom to display in rect.
            graphics.FillRectangle(Brushes.Black, _magnifierRect);
            // The box is filled black first, so any part the drawn image leaves uncovered shows
            // black.
            graphics.DrawImage(_form.BackgroundBitmap, _magnifierRect, sourceRectangle, GraphicsUnit.Pixel);
            //Zoom selected area rectangle.Unselected area will show dark background
            if (selectedRectangle != Rectangle.Empty && !selectedRectangle.Contains(sourceRectangle))
            {
                graphics.FillRectangle(_overlayBrush, _magnifierRect);
                var overlapRectangle = sourceRectangle;//Sampling area
                overlapRectangle.Intersect(selectedRectangle);//About width and height of intersect rectangle

                if (overlapRectangle.Width > 0 && overlapRectangle.Height > 0)
                {
                    var newRect = _magnifierRect;
                    // The overlap is placed at its offset within the source, scaled by the cell
                    // size. A source starting at x 100 and a selection starting at x 110, with a
                    // cell size of 9, give an overlap at x 110 drawn 90 px from the box's left
                    // edge.
                    newRect.Offset((overlapRectangle.X - sourceRectangle.X) * pixelZoomSize, (overlapRectangle.Y - sourceRectangle.Y) * pixelZoomSize);
                    newRect.Width = overlapRectangle.Width * pixelZoomSize;
                    newRect.Height = overlapRectangle.Height * pixelZoomSize;
                    graphics.DrawImage(_form.BackgroundBitmap, newRect, overlapRectangle, GraphicsUnit.Pixel);
                }
            }
        }


        private static Rectangle GetZoomTargetArea(Point pointInForm)
        {
            // The point (500,300) gives the block (491,294,19,13), with the point at its centre
            // cell.
            return new Rectangle(pointInForm.X - zoomSourceWidth / 2, pointInForm.Y - zoomSourceHeight / 2, zoomSourceWidth, zoomSourceHeight);
        }


    }
}
