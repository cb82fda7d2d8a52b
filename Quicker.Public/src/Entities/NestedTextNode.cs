/*
 * A node of the parsed tree holding its text, its source line number and a child list that grows
 * through AddChild.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quicker.Public.Entities
{
    [DebuggerDisplay("Text = {Text}")]
    internal class NestedTextNode
    {
        public int LineNumber { get; private set; }

        public string Text { get; private set; }

        public IList<NestedTextNode> Children { get; private set; }

        public NestedTextNode(int lineNumber, string text)
        {
            // Null or blank text is rejected, so every node, including the parser's root, carries
            // visible text.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Required", nameof(text));
            }
            LineNumber = lineNumber;
            Text = text;
            Children = new List<NestedTextNode>();
        }

        public NestedTextNode AddChild(int lineNumber, string content)
        {
            var child = new NestedTextNode(lineNumber, content);
            Children.Add(child);
            return child;
        }
    }
}
