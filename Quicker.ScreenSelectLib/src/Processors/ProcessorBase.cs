/*
 * Base class for input processors bound to one SelectorForm. Every input hook returns false and
 * Prepare and DoDispose do nothing, so a subclass overrides only the events it handles. Dispose
 * forwards to the virtual DoDispose.
 */
using System;
using System.Windows.Forms;

namespace Quicker.ScreenSelectLib.Processors
{
    public abstract class ProcessorBase : IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and stored as given, without a null check.
        /// </summary>
        private readonly SelectorForm _form;

        public SelectorForm SelectorForm
        {
            get { return _form; }
        }

        protected ProcessorBase(SelectorForm form)
        {
            _form = form;
        }

        /// <summary>
        /// Subclasses call base.Prepare() before setting up the form, as
        /// PointAndColorPickerProcessor does.
        /// </summary>
        public virtual void Prepare()
        {

        }
        /// <summary>
        /// Each On* hook returns a bool that overrides pass back through base calls; the default is
        /// false.
        /// </summary>
        public virtual bool OnKeyDown(KeyEventArgs e)
        {
            return false;
        }
        public virtual bool OnKeyUp(KeyEventArgs e)
        {
            return false;
        }
        public virtual bool OnMouseMove(MouseEventArgs e)
        {
            return false;
        }
        public virtual bool OnMouseUp(MouseEventArgs e)
        {
            return false;
        }
        public virtual bool OnMouseDown(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnMouseWheel(MouseEventArgs mouseEventArgs)
        {
            return false;
        }

        public virtual bool OnMouseDoubleClick(MouseEventArgs mouseEventArgs)
        {
            return false;
        }

        /// <summary>
        /// Dispose is not virtual, so subclass cleanup belongs in a DoDispose override.
        /// </summary>
        public void Dispose()
        {
           DoDispose();
        }


        public virtual void DoDispose()
        {

        }
    }
}
