using System.Drawing;
using System.Windows.Forms;

namespace Quicker.ScreenSelectLib.Processors
{
    /// <summary>
    /// Lets the user drag a rectangle with the left button; the result holds the rectangle and the
    /// screen points where the button went down and up.
    /// </summary>
    public class RectanglePickerProcessor : ProcessorBase
    {
        private bool _isDragging;
        private Point _mouseDownPoint;

        public RectanglePickerProcessor(SelectorForm form) : base(form)
        {
        }

        public override void Prepare()
        {
            base.Prepare();
            SelectorForm.ShowMagnifier = true;
            SelectorForm.ShowHighlightArea = true;
            SelectorForm.ShowControlRoundButton = true;
            SelectorForm.SetCursor(Cursors.Cross);
            SelectorForm.MagnifierHintText = "拖动选取区域";
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _isDragging = true;
                _mouseDownPoint = SelectorForm.PointToScreen(e.Location);
                SelectorForm.UpdateHighlightArea(new Rectangle(_mouseDownPoint, Size.Empty), "");
            }
            return base.OnMouseDown(e);
        }

        public override bool OnMouseMove(MouseEventArgs e)
        {
            if (_isDragging)
            {
                SelectorForm.UpdateHighlightArea(GetRectangle(_mouseDownPoint, SelectorForm.PointToScreen(e.Location)), "");
            }
            return base.OnMouseMove(e);
        }

        public override bool OnMouseUp(MouseEventArgs e)
        {
            if (_isDragging && e.Button == MouseButtons.Left)
            {
                _isDragging = false;
                var mouseUpPoint = SelectorForm.PointToScreen(e.Location);
                var rect = GetRectangle(_mouseDownPoint, mouseUpPoint);
                // A click without dragging selects nothing; the user can drag again.
                if (rect.Width > 0 && rect.Height > 0)
                {
                    SelectorForm.SetResult(new ScreenSelectResult
                    {
                        IsSuccess = true,
                        Rectangle = rect,
                        MouseDownPoint = _mouseDownPoint,
                        MouseUpPoint = mouseUpPoint
                    }, true);
                }
            }
            return base.OnMouseUp(e);
        }

        private static Rectangle GetRectangle(Point p1, Point p2)
        {
            return Rectangle.FromLTRB(System.Math.Min(p1.X, p2.X), System.Math.Min(p1.Y, p2.Y), System.Math.Max(p1.X, p2.X), System.Math.Max(p1.Y, p2.Y));
        }
    }
}
