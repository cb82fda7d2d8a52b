#region using

using System;

#endregion

namespace Quicker.View.Controls
{
    public class ExeListEventArgs : EventArgs
    {
        #region Public Properties

        public ExeInfo Exe { get; set; }

        #endregion
    }
}
