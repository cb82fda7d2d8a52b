// Replaces the AvalonEdit text editor (ICSharpCode.AvalonEdit, no registry serves it) with the
// members the main app's step-parameter editor calls: a plain WPF text box (TextArea) inside the
// editor control. It keeps the highlighting definition it is given but does not colour the text.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        public TextEditor()
        {
            Focusable = false;
            IsTabStop = false;
            TextArea = new TextArea();
            // The editor's context menu is the text area's, so it replaces the text box's own.
            TextArea.SetBinding(ContextMenuProperty, new Binding(nameof(ContextMenu)) { Source = this });
            Content = TextArea;
        }

        public TextArea TextArea { get; }

        public TextDocument Document => TextArea.Document;

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        public string Text
        {
            get => TextArea.Text;
            set => TextArea.Text = value ?? "";
        }

        public bool WordWrap
        {
            get => TextArea.TextWrapping != TextWrapping.NoWrap;
            set => TextArea.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap;
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => TextArea.VerticalScrollBarVisibility;
            set => TextArea.VerticalScrollBarVisibility = value;
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => TextArea.HorizontalScrollBarVisibility;
            set => TextArea.HorizontalScrollBarVisibility = value;
        }

        public int CaretOffset
        {
            get => TextArea.CaretIndex;
            set => TextArea.CaretIndex = value;
        }

        public int SelectionStart => TextArea.SelectionStart;

        public int SelectionLength => TextArea.SelectionLength;

        public void Paste() => TextArea.Paste();

        public void SelectAll() => TextArea.SelectAll();
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// The editing surface. TextEntering comes before a typed text is inserted (a handler that
    /// sets Handled cancels it), TextEntered after.
    /// </summary>
    public class TextArea : TextBox
    {
        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Document = new TextDocument(this);
            PreviewTextInput += (s, e) => TextEntering?.Invoke(this, e);
            AddHandler(TextInputEvent, new TextCompositionEventHandler((s, e) => TextEntered?.Invoke(this, e)), true);
        }

        public TextDocument Document { get; }

        public event TextCompositionEventHandler TextEntering;

        public event TextCompositionEventHandler TextEntered;
    }
}
