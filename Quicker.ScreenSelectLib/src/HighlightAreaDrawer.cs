/*
 * Keeps one highlight rectangle on the selector form and paints it in one of two ways. In
 * SpotLight mode everything in the clip area outside the rectangle is darkened; in Border mode the
 * rectangle itself is tinted red. A hint giving the form's hint text and the rectangle's width ×
 * height goes under the rectangle in SpotLight mode, or at its top-left corner in Border mode.
 * Update records a new rectangle, hands the old and new areas to the form's InvalidateWithMargin
 * and rebuilds the hint. Draw, which is given PaintEventArgs, paints from that stored state, so
 * Update must run before the repaint it requests. Dispose releases the GDI objects.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Quicker.ScreenSelectLib
{
    class HighlightAreaDrawer
    {
        /// <summary>
        /// The form supplies the colors, border width, highlight mode, hint text, handle visibility
        /// and invalidation used throughout.
        /// </summary>
        SelectorForm _form;

        #region 绘画用到的画笔等

        Pen _circlePointBorderPen = new Pen(Color.White, 2);
        Brush _circlePointBrush ;
        /// <summary>
        /// Black at alpha 128, laid over everything outside the rectangle in SpotLight mode.
        /// </summary>
        Brush _backgroundOverlayBrush = new SolidBrush(Color.FromArgb(128, 0, 0, 0));
        /// <summary>
        /// Red at alpha 40, laid over the rectangle itself in Border mode.
        /// </summary>
        Brush _highlightOverlayBrush = new SolidBrush(Color.FromArgb(40, Color.Red));
        Pen _borderPen;
        Font _hintFont;
        #endregion

        string _hintText = "";
        /// <summary>
        /// The previous value is invalidated before it is recomputed, so text left at the old
        /// position is repainted away.
        /// </summary>
        Rectangle _hintRectangle; //文字背景框

        Rectangle _highlightRect = Rectangle.Empty;

        public Rectangle HighlightRect => _highlightRect;

        /// <summary>
        /// Written only by Update, which keeps the old rectangle so its area can be invalidated.
        /// </summary>
        Rectangle _prevHighlightRect = Rectangle.Empty;



        public HighlightAreaDrawer(SelectorForm form)
        {
            // If creating the monospace font throws, the message box font family is used at the
            // same size.
            try
            {
                _hintFont = new Font(FontFamily.GenericMonospace, 10);
            }
            catch (System.Exception)
            {
                _hintFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 10);
            }
            _form = form;
            // The handle fill and the border both take the form's HighlightBorderColor, so they
            // always match.
            _circlePointBrush = new SolidBrush(_form.HighlightBorderColor);
            _borderPen = new Pen(_form.HighlightBorderColor, _form.HighlightBorderWidth) { Alignment = PenAlignment.Outset };
        }

        public void Update(Rectangle rect)
        {
            // An unchanged rectangle, for example on repeated mouse moves, only re-invalidates its
            // own area and does not rebuild the hint. A new one invalidates both the old and new
            // areas so that stale overlay and border pixels get repainted.
            if (rect == _highlightRect)
            {
                _form.InvalidateWithMargin(_highlightRect, 10);
            }
            else
            {
                _prevHighlightRect = _highlightRect;
                _highlightRect = rect;
                _form.InvalidateWithMargin(_prevHighlightRect, 10);
                _form.InvalidateWithMargin(_highlightRect, 10);
                UpdateHintTextArea();
            }
        }

        public void UpdateHintTextArea()
        {
            // With SelectAreaHintText "Area" and a 300×200 rectangle, this gives "Area  300 ×
            // 200".
            _hintText = string.Format("{0}  {1} × {2}", _form.SelectAreaHintText, _highlightRect.Width, _highlightRect.Height);
            // The old hint area is invalidated while _hintRectangle still holds it, before the new
            // area is computed.
            _form.InvalidateWithMargin(_hintRectangle, 5);

            _hintRectangle = ComputeHintRect();
            _form.InvalidateWithMargin(_hintRectangle, 5);
            Rectangle ComputeHintRect()
            {
                Size textSize = TextRenderer.MeasureText(_hintText, _hintFont);
                if (_form.HighlightMode == AreaHighlightMode.SpotLight)
                {
                    // SpotLight mode puts the text 3 px below the rectangle's bottom edge, aligned
                    // with its left edge.
                    return new Rectangle(_highlightRect.Left, _highlightRect.Bottom + 3, textSize.Width, textSize.Height);
                }
                else
                {

                    // Border mode puts the text inside the top-left corner, inset by half the
                    // border width; a width of 4 moves it 2 px right and 2 px down. Only the top
                    // and left are then pulled back inside the bounds of the screen under the
                    // cursor, converted to client coordinates; the right and bottom edges are not
                    // adjusted.
                    var textRect = new Rectangle(_highlightRect.Left + _form.HighlightBorderWidth / 2, _highlightRect.Top + _form.HighlightBorderWidth / 2, textSize.Width, textSize.Height);
                    var screen = Screen.FromPoint(Cursor.Position);
                    var screenRect = _form.RectangleToClient(screen.Bounds);
                    if (textRect.Top < screenRect.Top)
                    {
                        textRect.Y = screenRect.Top;
                    }

                    if (textRect.X < screenRect.Left)
                    {
                        textRect.X = screenRect.Left;
                    }

                    return textRect;
                }
            }
        }

 

        /// <summary>
        /// Frees every pen, brush and font this drawer created; Draw must not run after this.
        /// </summary>
        public void Dispose()
        {
            _circlePointBrush.Dispose();
            _circlePointBorderPen.Dispose();
            _backgroundOverlayBrush.Dispose();
            _highlightOverlayBrush.Dispose();
            _borderPen.Dispose();
            _hintFont.Dispose();
        }

        /// <summary>
        /// Drawing order sets the layering: overlay first, then the border, then the handles, with
        /// the hint last so it sits above everything else. The speed-oriented quality settings suit
        /// repaints that happen on every mouse move.
        /// </summary>
        public void Draw(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.HighSpeed;
            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            graphics.CompositingQuality = CompositingQuality.HighSpeed;
            graphics.PixelOffsetMode = PixelOffsetMode.None;
            DrawArea(e, _highlightRect, graphics);
            DrawBorder(_highlightRect, graphics);
            if (_form.ShowControlRoundButton)
            {
                DrawRoundPoints(graphics, _highlightRect);
            }

            DrawHintText(graphics);
        }

        private void DrawHintText(Graphics graphics)
        {
            // Skipped while the rectangle has no height, such as the initial Rectangle.Empty.
            if (_highlightRect.Height > 0)
            {
                if (_form.HighlightMode == AreaHighlightMode.Border)
                {
                    // Only Border mode draws a dark red panel behind the text; in SpotLight mode
                    // the text sits on the darkened background.
                    graphics.FillRectangle(Brushes.DarkRed, _hintRectangle);
                }
                graphics.DrawString(_hintText, _hintFont, Brushes.White, _hintRectangle);
            }
        }

        private void DrawBorder(Rectangle highlightRect, Graphics graphics)
        {
            graphics.DrawRectangle(_borderPen, highlightRect);
        }

        private void DrawArea(PaintEventArgs e, Rectangle highlightRect, Graphics graphics)
        {
            if (_form.HighlightMode == AreaHighlightMode.SpotLight)
            {
                // The mask covers the clip rectangle minus the selection, so only the repainted
                // part outside the selection is darkened and the selection keeps its original
                // brightness.
                using (Region mask = new Region(e.ClipRectangle))
                {
                    mask.Exclude(highlightRect);
                    graphics.FillRegion(_backgroundOverlayBrush, mask);
                }
            }
            else if (_form.HighlightMode == AreaHighlightMode.Border)
            {
                graphics.FillRectangle(_highlightOverlayBrush, highlightRect);
            }
        }

        private void DrawRoundPoints(Graphics graphics,  Rectangle highlightRect)
        {
            // Anti-aliasing is turned on only for the circles and set back to None at the end,
            // before the hint text is drawn.
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            const int Radius = 7;
            DrawOnePoint(highlightRect.X, highlightRect.Y, Radius, _circlePointBorderPen, _circlePointBrush);
            // A rectangle of width or height 40 or less gets only the top-left handle; when both
            // sides exceed 40 it gets eight, at the corners and edge midpoints.
            if (_highlightRect.Width>40 && _highlightRect.Height>40)
            {
                DrawOnePoint(highlightRect.X + highlightRect.Width / 2, highlightRect.Y, Radius, _circlePointBorderPen, _circlePointBrush);
                DrawOnePoint(highlightRect.Right, highlightRect.Y, Radius, _circlePointBorderPen, _circlePointBrush);
                DrawOnePoint(highlightRect.X, highlightRect.Y + highlightRect.Height / 2, Radius, _circlePointBorderPen, _circlePointBrush);
                DrawOnePoint(highlightRect.Right, highlightRect.Y + highlightRect.Height / 2, Radius, _circlePointBorderPen, _circlePointBrush);
                DrawOnePoint(highlightRect.X, highlightRect.Bottom, Radius, _circlePointBorderPen, _circlePointBrush);
                DrawOnePoint(highlightRect.X + highlightRect.Width / 2, highlightRect.Bottom, Radius, _circlePointBorderPen, _circlePointBrush);
                DrawOnePoint(highlightRect.Right, highlightRect.Bottom, Radius, _circlePointBorderPen, _circlePointBrush);
            }

            graphics.SmoothingMode = SmoothingMode.None;
            void DrawOnePoint(int x, int y, int radius, Pen borderPen, Brush brush)
            {
                // Each handle is a 14×14 box centred on the point; the point (100,50) gives the
                // box (93,43,14,14).
                Rectangle pointsetRectangle = new Rectangle(x - radius, y - radius, radius * 2, radius * 2);
                graphics.FillEllipse(brush, pointsetRectangle);
                graphics.DrawEllipse(borderPen, pointsetRectangle);
            }
        }
    }
}
