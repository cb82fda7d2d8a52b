using System;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace Quicker.View.X
{
    /// <summary>
    /// A variable offered after a typed "{": choosing it puts its key in place of the text typed
    /// since the brace.
    /// </summary>
    public class VariableCompletionData : ICompletionData
    {
        public VariableCompletionData(string key, string desc)
        {
            Text = key;
            Description = desc;
        }

        public string Text { get; }

        public object Content => Text;

        public object Description { get; }

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, Text);
        }
    }
}
