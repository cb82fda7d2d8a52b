/*
 * Builds a tree of NestedTextNode from lines whose nesting comes from their leading whitespace.
 * Parse reads the lines once, measures each indent with GetIndentLevel, and keeps a stack of
 * (indent, parent) pairs to decide where each line belongs. On an unindent, EnsureIsAtSiblingLevel
 * pops that stack. Mixed indent characters or an unmatched unindent throw with the 1-based line
 * number.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.Linq;
namespace Quicker.Public.Entities
{
    internal class IndentedTextParser
	{
        public static IList<NestedTextNode> Parse(List<string> lines)
        {
            // Each entry pairs an indent width with the node owning lines at that width. The root
            // sits at the bottom under key -1.
            var parentNodes = new Stack<KeyValuePair<int, NestedTextNode>>();
            var lineNumber = 0;
            var firstIndentedLineNumber = 0;
            // Starting at -1 makes the first non-blank line count as deeper whatever its indent,
            // so its width is pushed with the root as parent.
            var previousIndentLevel = -1;
            var rootNode = new NestedTextNode(-1, "root");
            parentNodes.Push(new KeyValuePair<int, NestedTextNode>(-1, rootNode));
            var currentNode = rootNode;
            char? indentationChar = null;

            foreach (var line in lines)
            {
                lineNumber++;

                if (string.IsNullOrWhiteSpace(line))
                    continue;

                var match = SplitIndentAndText.Match(line);

                var indentText = match.Groups[1].Value;
                var text = match.Groups[2].Value;

                // The level is the raw count of whitespace characters, so two spaces and two tabs
                // both give 2.
                var indentLevel = GetIndentLevel(indentText, lineNumber, ref indentationChar, ref firstIndentedLineNumber);

                if (indentLevel <= previousIndentLevel)
                {
                    if (indentLevel < previousIndentLevel)
                    {
                        EnsureIsAtSiblingLevel(parentNodes, lineNumber, previousIndentLevel, indentLevel);
                    }
                    currentNode = parentNodes.Peek().Value.AddChild(lineNumber, text);
                }
                else if (indentLevel > previousIndentLevel)
                {
                    parentNodes.Push(new KeyValuePair<int, NestedTextNode>(indentLevel, currentNode));
                    currentNode = currentNode.AddChild(lineNumber, text);
                }

                previousIndentLevel = indentLevel;
            }
            return rootNode.Children;
        }

        /// <summary>
        /// Pops until the top width equals the new indent. Reaching only the root entry means no
        /// earlier line used that width, as with widths 0, 4, 2, so it throws.
        /// </summary>
        static void EnsureIsAtSiblingLevel(Stack<KeyValuePair<int, NestedTextNode>> parentNodes, int lineNumber, int previousIndentLevel, int indentLevel)
        {
            do
            {
                // the indentLevel is less than the previousLevel, so we need to go up a level
                parentNodes.Pop();
                if (parentNodes.Count == 1)
                    throw new Exception(string.Format("Line {0} unindents from indent {1} to {2}",
                    lineNumber, previousIndentLevel, indentLevel)
                    + string.Format(
                    " but no previous sibling node was found indented to {0}", indentLevel));
            } while (parentNodes.Peek().Key != indentLevel);
        }

        /// <summary>
        /// The first indented line fixes space or tab for all later lines. Left-margin lines are
        /// never checked.
        /// </summary>
        static int GetIndentLevel(string indentText, int lineNumber, ref char? indentationChar, ref int firstIndentedLineNumber)
        {
            if (indentText.Length > 0) //  as long as its not on the left margin
            {
                string mixedKind = null;

                if (indentationChar == null)
                {
                    indentationChar = indentText[0];
                    firstIndentedLineNumber = lineNumber;
                }

                if (indentationChar == ' ' && indentText.Contains('\t'))
                    mixedKind = "spaces";
                else if (indentationChar == '\t' && indentText.Contains(' '))
                    mixedKind = "tabs";

                if (mixedKind != null)
                    throw new Exception(string.Format("缩进字符不统一，行 {0}", lineNumber));

            }
            return indentText.Length;
        }

        public IndentedTextParser()
        {
        }

        /// <summary>
        /// Group 1 takes all leading whitespace and group 2 the rest, including any trailing
        /// whitespace.
        /// </summary>
        static readonly Regex SplitIndentAndText = new Regex(@"^(\s*)(.+)$", RegexOptions.Compiled);

    }
}
