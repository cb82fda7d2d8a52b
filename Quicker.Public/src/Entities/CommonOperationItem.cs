/*
 * Parses menu and operation text into lists and trees of CommonOperationItem and writes them back
 * out. A line has a display part, "[icon]Title(tooltip)", and, after the first splitter (default
 * "|"), a data part that is either plain data or a query string with operation, data, datatype,
 * action, spname and extra keys. The parsers skip "////" comment lines, turn "----" into
 * separators, accept a leading "|=X" line that replaces the splitter, and build nesting from
 * "[+]"/"[-]" markers or from indentation. Every non-separator item they build comes from
 * ParseLine, which relies on ExtractIconAndTitle and LoadDataPart. ToIndentString,
 * ToFullOperationString and ToOperationDataString rebuild text in the same format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Quicker.Public.Extensions;

namespace Quicker.Public.Entities
{
    public class CommonOperationItem:IOperationItem
    {
        /// <summary>
        /// Backing field for ExtraData; created on first read of the property.
        /// </summary>
        private IDictionary<string, object> _extraData;

        
        public string Title { get; set; }

        
        public string Description { get; set; }
        
        public string Icon { get; set; }
        
        public string SecondaryIcon { get; set; }
        
        public string Data { get; set; }
        
        public string DataType { get; set; }
        
        public string Operation { get; set; }
        
        public string Action { get; set; }
        
        public bool IsSeparator { get; set; }
        
        public string OriginText { get; set; }
        
        public string SpName { get; set; }
        
        /// <summary>
        /// The getter creates an empty dictionary on first read, so reading never yields null. This
        /// holds even after the setter stores null: the next read starts a fresh, empty dictionary.
        /// </summary>
        public IDictionary<string, object> ExtraData
        {
            get
            {
                if (_extraData == null)
                {
                    _extraData = new Dictionary<string, object>();
                }
                return _extraData;
            }
            set
            {
                _extraData = value;
            }
        }

        
        /// <summary>
        /// Filled by "[-]" lines or by indented child lines. ToIndentString recurses only into this
        /// list, and CopyPropsTo does not copy it.
        /// </summary>
        public IList<CommonOperationItem> Children { get; set; }
        
        /// <summary>
        /// Filled from indented child lines whose text starts with "- ", with that prefix removed.
        /// </summary>
        public IList<CommonOperationItem> Menu { get; set; }

        /// <summary>
        /// A "----" prefix only sets IsSeparator and leaves the other fields alone. Any other text
        /// replaces Icon, Title and Description all at once.
        /// </summary>
        private void UpdateFromTitleString(string title)
        {
            if (title.StartsWith("----"))
            {
                IsSeparator = true;
                return;
            }
            (Icon, Title, Description) = ExtractIconAndTitle(title);
        }

        
        /// <summary>
        /// Assigns every display and data field except Children. ExtraData and Menu are assigned by
        /// reference, so afterwards both items share the same dictionary and list. Because the
        /// ExtraData getter creates a dictionary when none exists, the target always receives a
        /// non-null one.
        /// </summary>
        public void CopyPropsTo(IOperationItem other)
        {
            other.Title = Title;
            other.Description = Description;
            other.Icon = Icon;
            other.SecondaryIcon = SecondaryIcon;
            other.SpName = SpName;
            other.Data = Data;
            other.IsSeparator = IsSeparator;
            other.Action = Action;
            other.DataType = DataType;
            other.Operation = Operation;
            other.OriginText = OriginText;
            other.ExtraData = ExtraData;
            other.Menu = Menu;
        }

        
        /// <summary>
        /// True when there is no icon and the title is null, empty or exactly "__".
        /// </summary>
        public bool IsEmptyHeader()
        {
            return string.IsNullOrEmpty(Icon) && (string.IsNullOrEmpty(Title)|| Title == "__");
        }

        
        /// <summary>
        /// Flat parse where nesting comes from markers. A "[+]" line becomes a top-level item and
        /// the current parent, and "[-]" lines become that parent's children. Example: "[+]Tools",
        /// "[-]Copy|data=1", "Paste" gives two top-level items, Tools (with child Copy) and Paste.
        /// </summary>
        public static IList<CommonOperationItem> ParseLinesWithSubItems(string[] lines, string splitter = "|", bool trimLineEnd = true)
        {
            var result = new List<CommonOperationItem>();
            CommonOperationItem parentItem = null;
            foreach (var line in lines)
            {
                // Trimming happens before the blank, comment and separator tests, so a line
                // holding only spaces is skipped when trimLineEnd is true.
                var finalLine = trimLineEnd ? line.TrimEnd() : line;
                if (string.IsNullOrEmpty(finalLine) || finalLine.StartsWith("////"))
                {
                    continue;
                }
                if (finalLine.StartsWith("----"))
                {
                    result.Add(new CommonOperationItem
                    {
                        IsSeparator = true
                    });
                }
                else if (result.Count == 0 && finalLine.StartsWith("|="))
                {
                    // A "|=X" line counts only while nothing has been added yet; later it falls
                    // through to ParseLine as an ordinary item. Example: "|=>>" makes the
                    // following lines split on ">>" instead of "|".
                    splitter = finalLine.Substring(2);
                    if (string.IsNullOrEmpty(splitter))
                    {
                        // A bare "|=" leaves nothing to split on, so parsing stops with an
                        // exception.
                        throw new InvalidDataException("未正确指定分隔符");
                    }
                }
                else if (finalLine.StartsWith("[+]"))
                {
                    // The parent stays current until the next "[+]" line. Plain lines in between
                    // do not reset it, so later "[-]" lines still attach to it.
                    var item = ParseLine(finalLine.Substring(3), true, splitter);
                    result.Add(item);
                    parentItem = item;
                }
                else if (finalLine.StartsWith("[-]"))
                {
                    // A "[-]" line that appears before any "[+]" line is parsed and then
                    // discarded.
                    var item = ParseLine(finalLine.Substring(3), true, splitter);
                    if (parentItem != null)
                    {
                        if (parentItem.Children == null)
                        {
                            parentItem.Children = new List<CommonOperationItem>();
                        }
                        parentItem.Children.Add(item);
                    }
                }
                else
                {
                    var item = ParseLine(finalLine, true, splitter);
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// 解析菜单文本数据（支持 缩进 text）
        /// </summary>
        /// <param name="menuData">用户输入的菜单文本</param>
        /// <param name="trimLineEnd">是否截取末尾空白</param>
        /// <returns>解析出的菜单项</returns>
        public static IList<CommonOperationItem> ParseLinesWithSubItems(string menuData, bool trimLineEnd)
        {
            var result = new List<CommonOperationItem>();

            var splitter = "|";
            CommonOperationItem parentItem = null;
            // Materialized as a List so that the directive token can be removed and the tokens
            // scanned twice.
            var tokens = menuData.SplitToList().ToList();
            if (tokens.Count == 0)
            {
                return result;
            }

            // A leading "|=X" token is consumed before the indentation check, so it never counts
            // as menu content.
            if (tokens[0].StartsWith("|="))
            {
                splitter = tokens[0].Substring(2);
                // Unlike the in-loop check below, this one trims trailing whitespace from the
                // splitter when trimLineEnd is set, so "|=>> " yields ">>".
                if (trimLineEnd)
                {
                    splitter = splitter.TrimEnd();
                }
                if (string.IsNullOrEmpty(splitter))
                {
                    throw new InvalidDataException("未正确指定分隔符");
                }
                tokens.RemoveAt(0);
            }

            // A single non-blank token starting with a space or tab sends all tokens to indented
            // parsing. On that path "[+]" and "[-]" markers are not interpreted and stay in the
            // title text.
            if (tokens.Any(x => !x.IsNullOrWhiteSpace() && (x.StartsWith(" ") || x.StartsWith("\t"))))
            {
                return ParseIndentedText(tokens, trimLineEnd, splitter);
            }

            foreach (var token in tokens)
            {
                // A second "|=" token can still replace the splitter while no item exists. This
                // check runs before trimming and accepts the rest of the token as is.
                if (result.Count == 0 && token.StartsWith("|="))
                {
                    splitter = token.Substring(2);
                    if (string.IsNullOrEmpty(splitter))
                    {
                        throw new InvalidDataException("未正确指定分隔符");
                    }
                    continue;
                }
                var currentLine = trimLineEnd ? token.TrimEnd() : token;
                if (string.IsNullOrEmpty(currentLine) || currentLine.StartsWith("////"))
                {
                    continue;
                }
                
                // From here on, the marker rules match the string-array overload: separators,
                // "[+]" parents, "[-]" children of the last parent, and plain top-level items.
                if (currentLine.StartsWith("----"))
                {
                    result.Add(new CommonOperationItem
                    {
                        IsSeparator = true
                    });
                }
                else if (currentLine.StartsWith("[+]"))
                {
                    var item = ParseLine(currentLine.Substring(3), true, splitter);
                    result.Add(item);
                    parentItem = item;
                }
                else if (currentLine.StartsWith("[-]"))
                {
                    var item = ParseLine(currentLine.Substring(3), true, splitter);
                    if (parentItem != null)
                    {
                        if (parentItem.Children == null)
                        {
                            parentItem.Children = new List<CommonOperationItem>();
                        }
                        parentItem.Children.Add(item);
                    }
                }
                else
                {
                    var item = ParseLine(currentLine, true, splitter);
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// IndentedTextParser turns the lines into a NestedTextNode tree, and addItems walks that
        /// tree recursively, building each item with ParseLine and the current splitter.
        /// </summary>
        private static IList<CommonOperationItem> ParseIndentedText(List<string> lines, bool trimLineEnd, string splitter)
        {
            var nodes = IndentedTextParser.Parse(lines);
            if (!nodes.HasData())
            {
                // For empty input this returns a fixed-size empty array instead of a List, so
                // callers that try to add to the result get NotSupportedException.
                return Array.Empty<CommonOperationItem>();
            }

            var result = new List<CommonOperationItem>();
            addItems(nodes, result);
            return result;

            // trimStartLen removes a fixed number of leading characters from each node's text
            // before parsing; it is 2 for menu entries, to drop their "- " prefix.
            void addItems(IList<NestedTextNode> nodes, IList<CommonOperationItem> items, int trimStartLen = 0)
            {
                foreach (var node in nodes)
                {
                    // A "////" node is skipped together with all of its descendants, because its
                    // children are never visited.
                    if (node.Text.StartsWith("////"))
                    {
                        continue;
                    }
                    var text = node.Text;
                    if (trimStartLen > 0)
                    {
                        text = text.Substring(trimStartLen);
                    }
                    var item = ParseLine(trimLineEnd ? text.TrimEnd() : text, true,
                        splitter);
                    items.Add(item);
                    if (node.Children.HasData())
                    {
                        // Children are split by prefix. For a node "Tools" with children
                        // "Copy|data=1" and "- Settings|operation=open", Tools.Children gets Copy
                        // and Tools.Menu gets Settings with Operation "open".
                        var childNodes = node.Children.Where(x => !x.Text.StartsWith("- ")).ToList();
                        var childMenuNodes = node.Children.Where(x => x.Text.StartsWith("- ")).ToList();
                        if (childNodes.HasData())
                        {
                            item.Children = new List<CommonOperationItem>();
                            addItems(childNodes, item.Children);
                        }

                        if (childMenuNodes.HasData())
                        {
                            item.Menu = new List<CommonOperationItem>();
                            // The recursion into menu nodes passes 2 to strip "- ". Their own
                            // children split again, and plain children there use the default of 0.
                            addItems(childMenuNodes, item.Menu, 2);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Flat parse with no nesting markers, so "[+]" stays part of the title. With
        /// extractIconAndTooltip false, the "[...]" and "(...)" parts also stay in the title.
        /// </summary>
        public static IList<CommonOperationItem> ParseLines(string text, bool trimLineEnd, bool extractIconAndTooltip,
            bool enableSeparator = false)
        {
            var result = new List<CommonOperationItem>();
            var splitter = "|";
            var lines = text.SplitToList();
            foreach (var line in lines)
            {
                var finalLine = trimLineEnd ? line.TrimEnd() : line;
                if (string.IsNullOrEmpty(finalLine) || finalLine.StartsWith("////"))
                {
                    continue;
                }
                // With enableSeparator set, a line equal to "----" after trimming is added here as
                // a separator item.
                if (finalLine == "----" & enableSeparator)
                {
                    result.Add(new CommonOperationItem
                    {
                        IsSeparator = true
                    });
                }
                else if (result.Count == 0 && finalLine.StartsWith("|="))
                {
                    splitter = finalLine.Substring(2);
                    if (string.IsNullOrEmpty(splitter))
                    {
                        throw new InvalidDataException("未正确指定分隔符");
                    }
                }
                else
                {
                    var item = ParseLine(finalLine, extractIconAndTooltip, splitter);
                    if (item != null)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Same rules as the string overload, but for lines that are already split. The splitter
        /// argument is only the starting value, and a leading "|=X" line can replace it.
        /// </summary>
        public static IList<CommonOperationItem> ParseLines(IList<string> lines
            ,string splitter = "|", bool trimLineEnd = true,bool extractIconAndTooltip = true, bool enableSeparator = false)
        {
            var result = new List<CommonOperationItem>();
            foreach (var line in lines)
            {
                var finalLine = trimLineEnd ? line.TrimEnd() : line;
                if (string.IsNullOrEmpty(finalLine) || finalLine.StartsWith("////"))
                {
                    continue;
                }
                if (finalLine == "----" & enableSeparator)
                {
                    result.Add(new CommonOperationItem
                    {
                        IsSeparator = true
                    });
                }
                else if (result.Count == 0 && finalLine.StartsWith("|="))
                {
                    splitter = finalLine.Substring(2);
                    if (string.IsNullOrEmpty(splitter))
                    {
                        throw new InvalidDataException("未正确指定分隔符");
                    }
                }
                else
                {
                    var item = ParseLine(finalLine, extractIconAndTooltip, splitter);
                    if (item != null)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        
        /// <summary>
        /// Builds one item from a line. Example: "[fa:x]Copy(Copy
        /// text)|operation=copy&amp;data=abc" gives Icon "fa:x", Title "Copy", Description "Copy
        /// text", Operation "copy" and Data "abc".
        /// </summary>
        public static CommonOperationItem ParseLine(string text, bool extractIconAndTooltip,string splitter = "|")
        {
            // Null or empty input gives an item whose Title, Data and OriginText are that same
            // value. It is not treated as a separator.
            if (string.IsNullOrEmpty(text))
            {
                return new CommonOperationItem
                {
                    Title = text,
                    Data = text,
                    OriginText = text
                };
            }
            if (text.StartsWith("----"))
            {
                return new CommonOperationItem { IsSeparator = true };
            }
            CommonOperationItem item;
            if (text.Contains(splitter))
            {
                // The text is split only at the first splitter, so later ones stay in the data
                // part: "A|b|c" gives Title "A" and Data "b|c".
                var items = text.Split(new[] {splitter}, 2, StringSplitOptions.None);
                var dataPart = items.Length > 1 ? items[1] : items[0];
                if (extractIconAndTooltip)
                {
                    var (icon, title, toolTip) = ExtractIconAndTitle(items[0]);
                    item = new CommonOperationItem()
                    {
                        Title = title,
                        Icon = icon,
                        Description = toolTip
                    };
                }
                else
                {
                    item = new CommonOperationItem()
                    {
                        Title = items[0]
                    };
                }
                // LoadDataPart decides whether the right-hand side is a query string or plain
                // data.
                item.LoadDataPart(dataPart);
            }
            else
            {
                // Without a splitter, the title left after removing the icon and tooltip doubles
                // as Data: "[fa:x]Notes(hint)" gives Data "Notes".
                if (extractIconAndTooltip)
                {
                    var (icon, title, toolTip) = ExtractIconAndTitle(text);
                    item = new CommonOperationItem()
                    {
                        Icon = icon,
                        Title = title,
                        Description = toolTip,
                        Data = title
                    };
                }
                else
                {
                    item = new CommonOperationItem()
                    {
                        Title = text,
                        Data = text
                    };
                }
            }

            // OriginText keeps the text exactly as passed in, after any trimming done by the
            // caller.
            item.OriginText = text;
            return item;
        }

        
        /// <summary>
        /// Applies defaults: it fills only properties that are still empty, and extra keys not yet
        /// present, so values from the item's own line win. Nothing happens unless "operation="
        /// occurs somewhere in the string, in any case. Example: with Action "copy" already set,
        /// "operation=run&amp;action=paste&amp;x=1" sets Operation (if empty) and adds x, but
        /// leaves Action.
        /// </summary>
        public void LoadDefaultParams(string queryString)
        {
            if (queryString.IndexOf("operation=", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // ParseQueryString URL-decodes both keys and values.
                var pValues = HttpUtility.ParseQueryString(queryString);
                foreach (var key in pValues.AllKeys)
                {
                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }
                    var v = pValues[key];

                    // Keys are compared lower-cased, so "Operation=" and "OPERATION=" both match.
                    if (key.ToLower() == "operation")
                    {
                        if (!string.IsNullOrEmpty(Operation))
                        {
                            continue;
                        }
                        Operation = v;
                        continue;
                    }

                    if (key.ToLower() == "data")
                    {
                        if (!string.IsNullOrEmpty(Data))
                        {
                            continue;
                        }
                        Data = v;
                        continue;
                    }

                    if (key.ToLower() == "datatype")
                    {
                        if (!string.IsNullOrEmpty(DataType))
                        {
                            continue;
                        }
                        DataType = v;
                        continue;
                    }

                    if (key.ToLower() == "action")
                    {
                        if (!string.IsNullOrEmpty(Action))
                        {
                            continue;
                        }
                        Action = v;
                        continue;
                    }

                    if (key.ToLower() == "spname")
                    {
                        if (!string.IsNullOrEmpty(SpName))
                        {
                            continue;
                        }
                        SpName = v;
                        continue;
                    }

                    if (ExtraData == null)
                    {
                        ExtraData = new Dictionary<string, object>();
                    }

                    if (!ExtraData.ContainsKey(key))
                    {
                        ExtraData[key] = v;
                    }
                }
            }
        }

        private void LoadDataPart(string dataPart)
        {
            // An empty data part still sets Data to "" rather than leaving it null.
            if (string.IsNullOrEmpty(dataPart))
            {
                Data = "";
                return;
            }
            // A data part containing "operation=" anywhere, in any case, is read as a query
            // string, and later keys overwrite earlier ones. Example:
            // "operation=open&data=C%3A%5Ctmp&foo=bar" gives Operation "open", Data "C:\tmp" and
            // ExtraData foo="bar". A query with no data key leaves Data null.
            if (dataPart.IndexOf("operation=", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var pValues = HttpUtility.ParseQueryString(dataPart);
                foreach (var key in pValues.AllKeys)
                {
                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }
                    var v = pValues[key];

                    if (key.ToLower() == "operation")
                    {
                        Operation = v;
                        continue;
                    }

                    if (key.ToLower() == "data")
                    {
                        Data = v;
                        continue;
                    }

                    if (key.ToLower() == "datatype")
                    {
                        DataType = v;
                        continue;
                    }

                    if (key.ToLower() == "action")
                    {
                        Action = v;
                        continue;
                    }

                    if (key.ToLower() == "spname")
                    {
                        SpName = v;
                        continue;
                    }

                    if (ExtraData == null)
                    {
                        ExtraData = new Dictionary<string, object>();
                    }
                    ExtraData[key] = v;

                }
            }
            else
            {
                // Without "operation=", the whole part is stored as Data without decoding.
                Data = dataPart;
            }
        }

        /// <summary>
        /// Returns the index of the ']' that closes the '[' at index 0, counting nested pairs, or
        /// -1 if it never closes. Example: "[icon:a[1]]Run" returns 10, so the icon is "icon:a[1]".
        /// </summary>
        private static int FindIconEnd(string titleText)
        {
            int leftBracketCount = 1;
            for (int i = 1; i < titleText.Length; i++)
            {
                if (titleText[i] == '[')
                {
                    leftBracketCount++;
                }
                else if (titleText[i] == ']')
                {
                    leftBracketCount--;
                    if (leftBracketCount == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Returns Icon as "" when there is none and Tooltip as null. Example: "[fa:x]Home(Go
        /// home)" gives ("fa:x", "Home", "Go home"). An unbalanced bracket leaves the whole text as
        /// the title.
        /// </summary>
        public static (string Icon, string Title, string Tooltip) ExtractIconAndTitle(string titleText)
        {
            var title = titleText;
            string icon = "";
            string tooltip = null;

            if (titleText.StartsWith("["))
            {
                // "fa:" and "url:" icons end at the first ']'. The other known prefixes allow
                // nested brackets through FindIconEnd. Any other "[...]" prefix stays in the
                // title.
                if (titleText.StartsWithAny(true,"[fa:", "[url:"))
                {
                    var iconEnd = titleText.IndexOf(']', 1);
                    if (iconEnd > 0)
                    {
                        icon = titleText.Substring(1, iconEnd - 1);
                        title = titleText.Substring(iconEnd + 1);
                    }
                }
                else if (titleText.StartsWithAny(true, "[icon:", "[previmg:", "[shellicon:", "[action:","[text:"))
                {
                    var iconEnd = FindIconEnd(titleText);
                    if (iconEnd > 0)
                    {
                        icon = titleText.Substring(1, iconEnd - 1);
                        title = titleText.Substring(iconEnd + 1);
                    }
                }
            }

            (_, title, tooltip) = ParseTitleAndTooltip(title);

            // An empty tooltip becomes null, so Description stays null and AddDisplayPart writes
            // no parentheses.
            if (tooltip == "")
            {
                tooltip = null;
            }
            else if (!string.IsNullOrEmpty(tooltip) && tooltip.Contains("\\r\\n"))
            {
                // 允许在标题中使用换行
                tooltip = tooltip.Replace(@"\r\n", "\r\n");
            }

            return (icon, title, tooltip);
        }

        
        /// <summary>
        /// Treats a trailing, balanced "(...)" as the tooltip. Example: "Open (opens file)" gives
        /// title "Open " (the space is kept) and tooltip "opens file".
        /// </summary>
        public static (bool HasTipts, string Title, string ToolTip) ParseTitleAndTooltip(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.EndsWith(")", StringComparison.Ordinal))
            {
                return (false, text, "");
            }

            // Text ending in "s (x86)", in any case, keeps its parentheses in the title.
            if (text.EndsWith("s (x86)", StringComparison.OrdinalIgnoreCase))
            {
                return (false, text, "");
            }

            // A trailing four-character group "(_X)" is also left in the title.
            if (text.Length > 4 && text[text.Length - 4] == '(' && text[text.Length - 3] == '_')
            {
                // ignore _(...)
                return (false, text, "");
            }
            // Scans backwards from just before the final ')', counting nesting, to find the
            // matching '('. Example: "Run(a(b))" gives the tooltip "a(b)" and the title "Run".
            var leftBracketCount = 1;
            int i = text.Length - 2;
            for (; i >= 0; i--)
            {
                if (text[i] == '(')
                {
                    leftBracketCount--;
                    if (leftBracketCount == 0)
                    {
                        break;
                    }
                }
                else if (text[i] == ')')
                {
                    leftBracketCount++;
                }
            }

            // With no matching '(', the text is returned unchanged.
            if (i < 0)
            {
                return (false, text, "");
            }
            var tooltip = text.Substring(i + 1, text.Length - i - 2);
            // A text that is only "(tip)" yields an empty title.
            var title = i == 0 ? "" : text.Substring(0, i);
            return (true, title, tooltip);
        }

        
        /// <summary>
        /// Always starts with "operation=", even when Operation is empty, so LoadDataPart reads the
        /// output back as a query string. Example: Operation "open" and Data "a b" give
        /// "operation=open&amp;data=a%20b". The Operation value itself is not encoded.
        /// </summary>
        public string ToOperationDataString()
        {
            if (IsSeparator)
            {
                return "----";
            }
            var sb = new StringBuilder();

            void addIfNotEmpty(string key, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    sb.Append("&" + key + "=" + UrlEncodeIgnoreCn(value));
                }
            }
            
            sb.Append("operation=" + Operation);
            addIfNotEmpty("datatype", DataType);
            addIfNotEmpty("data", Data);
            addIfNotEmpty("action", Action);
            addIfNotEmpty("spname", SpName);
            if (ExtraData != null)
            {
                foreach (var pair in ExtraData)
                {
                    // Null extra values become "" and are then skipped. Keys are appended without
                    // encoding.
                    addIfNotEmpty(pair.Key, pair.Value?.ToString()??"");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Characters above code 255 are appended as they are. Every other character is escaped one
        /// at a time with EscapeDataString: "a&amp;b" becomes "a%26b".
        /// </summary>
        private string UrlEncodeIgnoreCn(string source)
        {
            var sb = new StringBuilder();
            foreach (var t in source)
            {
                if (t > 255)
                {
                    sb.Append(t);
                }
                else
                {
                    sb.Append(Uri.EscapeDataString(t+""));
                }
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Omits the data part only when the item has children and Data equals Title. ParseLine
        /// without a splitter sets Data to the title, so a group header like "Tools" round-trips as
        /// just "Tools".
        /// </summary>
        public string ToFullOperationString(string splitter = "|")
        {
            var sb = new StringBuilder();
            AddDisplayPart(sb);
            if (!Children.HasData() || !string.Equals(Data, Title))
            {
                sb.Append(splitter);
                sb.Append(ToOperationDataString());
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Same layout as ToFullOperationString, but writes raw Data instead of the query string.
        /// </summary>
        private string ToMenuDataString(string splitter = "|")
        {
            var sb = new StringBuilder();
            AddDisplayPart(sb);
            if (!Children.HasData() || !string.Equals(Data, Title))
            {
                sb.Append(splitter);
                sb.Append(Data);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes "[Icon]Title(Description)", the format ExtractIconAndTitle reads. Line breaks in
        /// the description become a space or are removed, so the output stays on one line.
        /// </summary>
        private void AddDisplayPart(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(Icon))
            {
                sb.Append("[" + Icon + "]");
            }
            sb.Append(Title);
            if (!string.IsNullOrEmpty(Description))
            {
                sb.Append("(" + Description.Replace("\r\n", " ").Replace("\n", "").Replace("\r", "") + ")");
            }
        }

        
        /// <summary>
        /// Indents two spaces per level and recurses only through Children. Example: Tools with
        /// child Copy gives "Tools|...", then "  Copy|...".
        /// </summary>
        public static string ToIndentString(IList<CommonOperationItem> items,bool onlyData, string splitter = "|")
        {
            var sb = new StringBuilder();

            void addItem(CommonOperationItem item, int indent)
            {
                if (indent > 0)
                {
                    sb.Append(new string(' ', indent * 2));
                }
                if (item.IsSeparator || item.Title == "----")
                {
                    sb.AppendLine("----");
                }
                else if (onlyData)
                {
                    sb.AppendLine(item.ToMenuDataString(splitter));
                }
                else
                {
                    sb.AppendLine(item.ToFullOperationString(splitter));
                }
                if (item.Children.HasData())
                {
                    foreach (var child in item.Children)
                    {
                        addItem(child, indent + 1);
                    }
                }
            }
            foreach (var item in items)
            {
                addItem(item, 0);
            }
            return sb.ToString();
        }
    }
}
