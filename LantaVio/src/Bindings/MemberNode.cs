/*
 * Parses source text line by line into a flat list of MemberNode entries, and lets a caller find
 * the non-public procedure that matches a procedure in another tree. Query tests each trimmed line
 * against a table of keyword prefixes, ignoring case, and adds a node under one shared root for
 * every prefix that matches. The string indexer finds a child by the first token of its name.
 * ResolveNode uses the indexer, including dotted paths, to look up each procedure of another node
 * among this node's children. It returns the first non-public match whose non-field children line
 * up by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LantaVio.Runner.Office;

namespace Bindings
{
    internal class MemberNode
    {
        string _Name;
        IList<MemberNode> _Members;
        bool _IsPublic;
        string _Label;

        /// <summary>
        /// Holds the kind of prefix that produced this node.
        /// </summary>
        MemberNodeType _Type;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get => _Name; set => _Name = value; }

        /// <summary>
        /// 成员
        /// </summary>
        public IList<MemberNode> Children { get => _Members; set => _Members = value; }

        public bool IsPublic { get => _IsPublic; set => _IsPublic = value; }

        public string Label { get => _Label; set => _Label = value; }

        public MemberNodeType NodeType { get => _Type; set => _Type = value; }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="code">代码</param>
        /// <returns></returns>
        public static IList<MemberNode> Query(string code)
        {
            // These replacements are case-sensitive and keep the same length, so Substring offsets
            // stay valid. The prefix test and IsPublic both lowercase the line, so these
            // replacements change only the text kept in names; for example, "subtotal" becomes
            // "Subtotal".
            code = code.Replace("public", "Public")
                    .Replace("sub", "Sub")
                    .Replace("function", "Function")
                    .Replace("def", "Def")
                    .Replace("public class", "Public Class");

            var root = new MemberNode()
            {
                Name = "Root",
                Children = new List<MemberNode>(),
            };
            // Prefix table. Each line is tested against every entry, so a line matching two
            // prefixes yields two nodes. "Global" has no trailing space and so also matches longer
            // words that begin with it.
            var ms = new MemberNode[]
            {
                new MemberNode{
                    Name="Namespace ",
                    NodeType=MemberNodeType.Namespace,
                },
                new MemberNode{
                    Name="Class ",
                    NodeType=MemberNodeType.Class,
                },
                new MemberNode{
                    Name="Sub ",
                    NodeType=MemberNodeType.Proc,
                },
                new MemberNode{
                    Name="Function ",
                    NodeType=MemberNodeType.Proc,
                },
                new MemberNode{
                    Name="Global",
                    NodeType=MemberNodeType.Field,
                },
                new MemberNode{
                    Name="Dim ",
                    NodeType=MemberNodeType.Field,
                },
                new MemberNode{
                    Name="public void ",
                    NodeType=MemberNodeType.Proc,
                },
                 new MemberNode{
                    Name="public int ",
                    NodeType=MemberNodeType.Proc,
                },
                   new MemberNode{
                    Name="public string ",
                    NodeType=MemberNodeType.Proc,
                },
                   new MemberNode{
                    Name="public object ",
                    NodeType=MemberNodeType.Proc,
                },
                new MemberNode{
                    Name="public static var ",
                    NodeType=MemberNodeType.Proc,
                },
                 new MemberNode{
                    Name="public static void ",
                    NodeType=MemberNodeType.Proc,
                },
                  new MemberNode{
                    Name="public static int ",
                    NodeType=MemberNodeType.Proc,
                },
                   new MemberNode{
                    Name="public static string ",
                    NodeType=MemberNodeType.Proc,
                },
                   new MemberNode{
                    Name="public static object ",
                    NodeType=MemberNodeType.Proc,
                },
            };

            // Accepts Windows, Unix and old Mac line endings, keeping empty lines so nothing
            // shifts.
            var lines = code.Split(
                new[] { "\r\n", "\n", "\r" },
                StringSplitOptions.None
            );
            var i = 0;
            while (i < lines.Length)
            {
                var line = lines[i].TrimStart();
                // The parent is reset to root on every line, so no nesting is built and every node
                // lands directly under root.
                var parent = root;
                foreach (var m in ms)
                {
                    var ln = line.ToLower();
                    if (ln.StartsWith(m.Name.ToLower()))
                    {
                        // Runs of characters other than letters, digits, underscores, dots and '='
                        // collapse to one space. For example, "Function Foo(a As Integer)" leaves
                        // "Foo(a As Integer)", which becomes "Foo a As Integer".
                        var name = Regex.Replace(line.Substring(m.Name.Length), @"[^\w\.=]+", " ").Trim();


                        // A field is kept only if its name still has a space: "Dim x As Long"
                        // gives "x As Long" and is added, but "Dim x" gives "x" and is skipped.
                        if (m.NodeType != MemberNodeType.Field || name.Contains(" "))
                        {
                            var n = new MemberNode()
                            {
                                Children = new List<MemberNode>(),
                                Name = name,
                                NodeType = m.NodeType,
                                IsPublic = ln.Contains("public"),
                            };
                            parent.Children.Add(n);
                        }
                    }
                }
                i += 1;
            }

            // Returns the top-level nodes as an array; the root node itself is not returned.
            return root.Children.ToArray();
        }

        public MemberNode this[string name]
        {
            get
            {
                // The key is the first token before a space or '(', trimmed of spaces, brackets
                // and '='; an empty name gives an empty key. For example, "Foo a As Integer" gives
                // the key "Foo". This returns the first match, or null if there is none.
                return (from x in Children where (x.Name.Split(new[] { " ", "(" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "").Trim(' ', '[', ']', '=') == name select x).FirstOrDefault();

            }
        }

        /// <summary>
        /// Returns null when no procedure in the given node finds a match.
        /// </summary>
        public MemberNode ResolveNode(MemberNode mss)
        {
            // Looks up a name that may be dotted. Only the text before the first ')', '(' or '='
            // is used. Each dotted segment is looked up in the node found by the previous one,
            // starting from this node.
            Func<string, MemberNode> getNode = code =>
                {
                    var name = code.Split(new[] { ")", "(", "=" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "";
                    MemberNode it = this;
                    if (name.Contains("."))
                    {
                        var names = name.Split('.');
                        for (var i = 0; i < names.Length; i++)
                        {
                            var tn = names[i];
                            it = it[tn];
                            if (it == null)
                            {
                                break;
                            }
                        }
                        // If any segment fails, it falls back to this node's direct child named by
                        // the last segment, so "A.B" can still resolve to a top-level "B".
                        if (it == null)
                        {
                            it = this[names.Last()];
                        }
                    }
                    else
                    {
                        it = it[name];
                    }
                    return it;
                };
            foreach (var m in mss.Children)
            {
                if (m.NodeType == MemberNodeType.Proc)
                {
                    var p = getNode(m.Name.Split('(').First());
                    // Only non-public targets count; a public match is skipped and the loop goes
                    // on to the next procedure.
                    if (p != null && !p.IsPublic)
                    {
                        // Counts m's non-field children and subtracts one for every same-named
                        // non-field child of p. For example, children A,B against A,B give 2−2 =
                        // 0. If m has no non-field children, the count is 0 and p is returned at
                        // once. A duplicate name in p subtracts twice.
                        var i = 0;
                        foreach (var ref1 in m.Children.Where(x => x.NodeType != MemberNodeType.Field))
                        {
                            i += 1;
                            foreach (var ref2 in p.Children.Where(x => x.NodeType != MemberNodeType.Field))
                            {
                                if (ref1.Name == ref2.Name)
                                {
                                    i -= 1;
                                }
                            }
                        }
                        if (i == 0)
                        {
                            return p;
                        }
                    }
                }
            }
            return default;
        }
    }
}
