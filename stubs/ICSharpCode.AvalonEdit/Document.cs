// Replaces AvalonEdit's document types (ICSharpCode.AvalonEdit.Document): the text of the
// stand-in's text area, segments and new-line normalising, as the main app calls them.
using System.Text.RegularExpressions;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public struct SimpleSegment : ISegment
    {
        public SimpleSegment(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }
        public int Length { get; }
        public int EndOffset => Offset + Length;
    }

    public class TextDocument
    {
        private readonly TextArea _area;

        public TextDocument(TextArea area)
        {
            _area = area;
        }

        public string Text => _area.Text;

        /// <summary>Inserts the text; a caret at or after the offset moves with the text after it.</summary>
        public void Insert(int offset, string text)
        {
            int caret = _area.CaretIndex;
            Replace(offset, 0, text);
            _area.CaretIndex = caret >= offset ? caret + text.Length : caret;
        }

        /// <summary>Replaces the range and puts the caret after the new text.</summary>
        public void Replace(int offset, int length, string text)
        {
            _area.Select(offset, length);
            _area.SelectedText = text ?? "";
            _area.CaretIndex = offset + (text ?? "").Length;
        }

        public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);
    }

    public static class TextUtilities
    {
        /// <summary>Every line break (\r\n, \r or \n) in the text becomes newLine.</summary>
        public static string NormalizeNewLines(string input, string newLine)
        {
            return input == null ? null : Regex.Replace(input, "\r\n|\r|\n", newLine);
        }
    }
}
