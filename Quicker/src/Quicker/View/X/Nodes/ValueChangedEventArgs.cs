using System;

namespace Quicker.View.X.Nodes
{
    /// <summary>
    /// The new value of a parameter editor.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public string NewValue { get; set; }
    }
}
