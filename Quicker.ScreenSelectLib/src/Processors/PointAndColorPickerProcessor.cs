/*
 * Lets the user pick a single screen point. Prepare sets the selector form to magnifier mode with
 * a cross cursor and no highlight area. A left click, Return or Space then records the cursor
 * position and the colour under it as a successful result.
 */
using System.Windows.Forms;

namespace Quicker.ScreenSelectLib.Processors
{
    public class PointAndColorPickerProcessor : ProcessorBase
    {

        public PointAndColorPickerProcessor(SelectorForm form) : base(form)
        {
        }


        public override void Prepare()
        {
            base.Prepare();
            this.SelectorForm.ShowMagnifier = true;
            this.SelectorForm.ShowHighlightArea = false;
            this.SelectorForm.SetCursor(Cursors.Cross);
            // Hint text shown with the magnifier.
            this.SelectorForm.MagnifierHintText = "点击选取此位置";
        }

        public override bool OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                DoSelect();
            }
            // The base handler still runs after a selection, so its return value, false in
            // ProcessorBase, is what the caller gets.
            return base.OnKeyDown(e);
        }


        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DoSelect();
            }
            return base.OnMouseDown(e);
        }

        private void DoSelect()
        {
            // Cursor.Position is read while the event is handled and is in screen coordinates, not
            // the form-relative coordinates of the event args.
            var result = new ScreenSelectResult()
            {
                IsSuccess = true,
                MouseDownPoint = Cursor.Position,
                PointColor = SelectorForm.GetCurrentPositionColor(),
            };
            SelectorForm.SetResult(result, true);
        }

    }
}
