// Replaces AvalonEdit's code completion (ICSharpCode.AvalonEdit.CodeCompletion): a small window
// under the caret listing the completion data that match the text typed since it opened, best match
// first. Up/Down choose, Enter/Tab or a double click insert, Escape or moving the caret before the
// start closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>
    /// No Image or Priority, unlike AvalonEdit's ICompletionData.
    /// </summary>
    public interface ICompletionData
    {
        /// <summary>The text matched against the typed text and inserted.</summary>
        string Text { get; }

        object Content { get; }

        object Description { get; }

        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : ListBox
    {
        public IList<ICompletionData> CompletionData { get; } = new List<ICompletionData>();

        /// <summary>
        /// In AvalonEdit, CompletionList is a Control holding a ListBox, and its SelectedItem gives
        /// the ICompletionData. Here SelectedItem is the ListBoxItem, and its Tag holds the data.
        /// </summary>
        public ICompletionData SelectedData => (SelectedItem as ListBoxItem)?.Tag as ICompletionData;

        public event EventHandler InsertionRequested;

        /// <summary>Inserts the chosen item (if any) and closes the list.</summary>
        public void RequestInsertion(EventArgs e)
        {
            InsertionRequested?.Invoke(this, e);
        }
    }

    public class CompletionWindow : Window
    {
        private readonly TextArea _textArea;

        public CompletionWindow(TextArea textArea)
        {
            _textArea = textArea;
            StartOffset = textArea.CaretIndex;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            ShowInTaskbar = false;
            Width = 260;
            MaxHeight = 220;
            SizeToContent = SizeToContent.Height;
            Owner = GetWindow(textArea);
            Content = CompletionList;
            CompletionList.InsertionRequested += OnInsertionRequested;
            CompletionList.MouseDoubleClick += (s, e) => CompletionList.RequestInsertion(e);
            // Only text changes are watched. AvalonEdit's window also closes when the caret alone
            // moves out of range.
            textArea.TextChanged += OnTextChanged;
            textArea.PreviewKeyDown += OnTextAreaKeyDown;
            Loaded += (s, e) => Filter();
            var caret = textArea.GetRectFromCharacterIndex(textArea.CaretIndex);
            var source = PresentationSource.FromVisual(textArea);
            if (source?.CompositionTarget != null)
            {
                Point p = source.CompositionTarget.TransformFromDevice.Transform(textArea.PointToScreen(caret.BottomLeft));
                Left = p.X;
                Top = p.Y;
            }
        }

        public CompletionList CompletionList { get; } = new CompletionList();

        /// <summary>
        /// Rates an item's text against the typed text: negative for no match, higher for better.
        /// Without it an item matches when it starts with the typed text, ignoring case.
        /// </summary>
        public Func<string, string, int> CustomGetMatchQualityFunc { get; set; }

        public int StartOffset { get; set; }

        private void Filter()
        {
            string query = _textArea.Text.Substring(StartOffset, _textArea.CaretIndex - StartOffset);
            Func<string, string, int> quality = CustomGetMatchQualityFunc
                ?? ((text, q) => text.StartsWith(q, StringComparison.OrdinalIgnoreCase) ? 1 : -1);
            CompletionList.ItemsSource = CompletionList.CompletionData
                .Select(d => new { d, q = quality(d.Text, query) })
                .Where(x => x.q >= 0)
                .OrderByDescending(x => x.q)
                .Select(x => new ListBoxItem { Content = x.d.Content, ToolTip = x.d.Description, Tag = x.d })
                .ToList();
            CompletionList.SelectedIndex = 0;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textArea.CaretIndex < StartOffset || StartOffset > _textArea.Text.Length) Close();
            else Filter();
        }

        private void OnTextAreaKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                    int index = CompletionList.SelectedIndex + (e.Key == Key.Up ? -1 : 1);
                    if (index >= 0 && index < CompletionList.Items.Count) CompletionList.SelectedIndex = index;
                    CompletionList.ScrollIntoView(CompletionList.SelectedItem);
                    break;
                case Key.Return:
                case Key.Tab:
                    CompletionList.RequestInsertion(e);
                    break;
                case Key.Escape:
                    Close();
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        private void OnInsertionRequested(object sender, EventArgs e)
        {
            ICompletionData data = CompletionList.SelectedData;
            int end = _textArea.CaretIndex;
            _textArea.TextChanged -= OnTextChanged;
            if (data != null && end >= StartOffset)
            {
                data.Complete(_textArea, new SimpleSegment(StartOffset, end - StartOffset), e);
            }
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            _textArea.TextChanged -= OnTextChanged;
            _textArea.PreviewKeyDown -= OnTextAreaKeyDown;
            base.OnClosed(e);
        }
    }
}
