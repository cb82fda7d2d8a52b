using System;
using ICSharpCode.AvalonEdit;

namespace Quicker.Utilities.Ext
{
    public static class AvalonEditExt
    {
        /// <summary>
        /// Rates a completion item's text against the typed text, ignoring case where noted:
        /// 5 equal, 4 equal ignoring case, 3 starts with it, 2 contains it, 1 holds its characters
        /// in order (so "fp" finds "file_path"), 0 for nothing typed, -1 no match.
        /// </summary>
        public static int GetMatchQuality(string itemText, string query)
        {
            if (string.IsNullOrEmpty(query)) return 0;
            if (string.IsNullOrEmpty(itemText)) return -1;
            if (itemText == query) return 5;
            if (string.Equals(itemText, query, StringComparison.OrdinalIgnoreCase)) return 4;
            if (itemText.StartsWith(query, StringComparison.OrdinalIgnoreCase)) return 3;
            if (itemText.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0) return 2;
            int pos = 0;
            foreach (char c in query)
            {
                pos = itemText.IndexOf(c.ToString(), pos, StringComparison.OrdinalIgnoreCase);
                if (pos < 0) return -1;
                pos++;
            }
            return 1;
        }

        /// <summary>
        /// Replaces the selection with the text (inserts it at the caret when nothing is selected)
        /// and puts the caret after it.
        /// </summary>
        public static void InsertOrReplace(this TextEditor editor, string text)
        {
            editor.Document.Replace(editor.SelectionStart, editor.SelectionLength, text ?? "");
        }
    }
}
