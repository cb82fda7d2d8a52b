using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quicker.Public.Entities;
using Xunit;

namespace Quicker.Tests.Public
{
    /// <summary>
    /// A line is [icon]title(description), then '|' and data; data containing '=' is read as a
    /// query string.
    /// </summary>
    public class CommonOperationItemTests
    {
        [Fact]
        public void ParseLine_SplitsDisplayPartAndQueryData()
        {
            // Known keys match case-insensitively and go to properties, other keys go to
            // ExtraData, and values are URL-decoded. OriginText keeps the raw line.
            var item = CommonOperationItem.ParseLine("[fa:Light_Star]打开(提示)|operation=open&data=a%20b&DataType=text&x=1", true);
            Assert.Equal(("fa:Light_Star", "打开", "提示"), (item.Icon, item.Title, item.Description));
            Assert.Equal(("open", "a b", "text", "1"), (item.Operation, item.Data, item.DataType, item.ExtraData["x"]));
            Assert.Equal("[fa:Light_Star]打开(提示)|operation=open&data=a%20b&DataType=text&x=1", item.OriginText);

            // Only the first '|' splits. "x|y" has no '=', so all of it is Data and Operation
            // stays null.
            var plain = CommonOperationItem.ParseLine("A|x|y", true);
            Assert.Equal(("A", "x|y", null), (plain.Title, plain.Data, plain.Operation));
            // Without '|', Data falls back to the title.
            var noSplit = CommonOperationItem.ParseLine("[fa:x]标题(说明)", true);
            Assert.Equal(("fa:x", "标题", "标题"), (noSplit.Icon, noSplit.Title, noSplit.Data));
            Assert.True(CommonOperationItem.ParseLine("-----", true).IsSeparator);
        }

        [Fact]
        public void ParseLines_TakesSplitterLineCommentsAndSeparators()
        {
            // The first line "|=;;" sets the splitter to ";;". "//" lines are comments, and
            // trailing spaces are trimmed from "B  ".
            var items = CommonOperationItem.ParseLines("|=;;\nA;;a|b\n////注释\n----\nB  ", true, true, enableSeparator: true);
            Assert.Equal(3, items.Count);
            Assert.Equal(("A", "a|b"), (items[0].Title, items[0].Data));
            Assert.True(items[1].IsSeparator);
            Assert.Equal(("B", "B"), (items[2].Title, items[2].Data));

            // without enableSeparator "----" is an item line
            var list = CommonOperationItem.ParseLines(new[] { "----", "C|c" });
            Assert.Equal(2, list.Count);
            Assert.Equal(("C", "c"), (list[1].Title, list[1].Data));
        }

        [Fact]
        public void ParseLinesWithSubItems_FlatPlusMinusForm()
        {
            // "[+]" opens a parent and the following "[-]" lines become its children; the array
            // and text overloads must agree.
            var lines = new[] { "[+]P|p", "[-]C1|c1", "[-]C2", "----", "Q|q" };
            foreach (var items in new[] { CommonOperationItem.ParseLinesWithSubItems(lines), CommonOperationItem.ParseLinesWithSubItems(string.Join("\r\n", lines), true) })
            {
                Assert.Equal(3, items.Count);
                Assert.Equal(new[] { "C1", "C2" }, items[0].Children.Select(x => x.Title));
                Assert.Equal("c1", items[0].Children[0].Data);
                Assert.True(items[1].IsSeparator);
                Assert.Null(items[2].Children);
            }
        }

        [Fact]
        public void ParseLinesWithSubItems_IndentedFormMakesChildrenAndMenus()
        {
            // Indented lines become Children, "- " lines become Menu entries, and comment lines
            // are dropped at any depth.
            var items = CommonOperationItem.ParseLinesWithSubItems("|=>>\nP>>operation=run&data=p\n  C>>c\n  - M>>m\n    - N\n    ////隐藏\n////注释\nQ", true);
            Assert.Equal(new[] { "P", "Q" }, items.Select(x => x.Title));
            Assert.Equal(("run", "p"), (items[0].Operation, items[0].Data));
            Assert.Equal("C", items[0].Children.Single().Title);
            var menu = items[0].Menu.Single();
            Assert.Equal(("M", "m"), (menu.Title, menu.Data));
            Assert.Equal("N", menu.Menu.Single().Title);
        }

        [Fact]
        public void Parsing_RejectsMixedIndentUnknownUnindentAndEmptySplitter()
        {
            // Error messages are checked word for word: Chinese for mixed indent, English for
            // unindent.
            var mixed = Assert.Throws<Exception>(() => CommonOperationItem.ParseLinesWithSubItems("A\n  B\n\tC", true));
            Assert.Contains("缩进字符不统一，行 3", mixed.Message);
            var unindent = Assert.Throws<Exception>(() => CommonOperationItem.ParseLinesWithSubItems("A\n    B\n  C", true));
            Assert.Contains("Line 3 unindents from indent 4 to 2", unindent.Message);
            // An empty splitter is rejected by every parser and overload.
            Assert.Throws<InvalidDataException>(() => CommonOperationItem.ParseLinesWithSubItems("|=\nA", true));
            Assert.Throws<InvalidDataException>(() => CommonOperationItem.ParseLines("|=\nA", true, true));
            Assert.Throws<InvalidDataException>(() => CommonOperationItem.ParseLinesWithSubItems(new[] { "|=", "A" }));
        }

        [Fact]
        public void ExtractIconAndTitle_SplitsIconTitleAndTooltip()
        {
            // Brackets inside the icon and parentheses inside the tooltip are kept, and a literal
            // \r\n in the tooltip becomes a real line break.
            Assert.Equal(("icon:a[1]", "T", "x (y)"), CommonOperationItem.ExtractIconAndTitle("[icon:a[1]]T(x (y))"));
            Assert.Equal(("url:http://a/b", "T", "第一行\r\n第二行"), CommonOperationItem.ExtractIconAndTitle(@"[url:http://a/b]T(第一行\r\n第二行)"));
            // an unknown icon kind stays in the title; no tooltip gives null
            Assert.Equal(("", "[x]T", null), CommonOperationItem.ExtractIconAndTitle("[x]T"));
        }

        [Fact]
        public void ParseTitleAndTooltip_KeepsX86AndUnderscoreGroupsInTitle()
        {
            // The bool is true only when a tooltip was split off; the title keeps its trailing
            // space, and "(x86)", access keys like "(_S)" and a lone ')' stay in the title.
            Assert.Equal((true, "A ", "b"), CommonOperationItem.ParseTitleAndTooltip("A (b)"));
            Assert.Equal((true, "", "tip"), CommonOperationItem.ParseTitleAndTooltip("(tip)"));
            Assert.Equal((false, "Program Files (x86)", ""), CommonOperationItem.ParseTitleAndTooltip("Program Files (x86)"));
            Assert.Equal((false, "保存(_S)", ""), CommonOperationItem.ParseTitleAndTooltip("保存(_S)"));
            Assert.Equal((false, "a)", ""), CommonOperationItem.ParseTitleAndTooltip("a)"));
        }

        [Fact]
        public void WritesItemsBack()
        {
            var item = new CommonOperationItem { Icon = "fa:x", Title = "T", Description = "a\r\nb", Operation = "open", DataType = "text", Data = "a b&中", Action = "act" };
            item.ExtraData["k"] = "v";
            item.ExtraData["n"] = null;
            // Keys are written in lowercase in a fixed order and null extras are dropped; '&' and
            // the space are escaped while "中" is not.
            Assert.Equal("operation=open&datatype=text&data=a%20b%26中&action=act&k=v", item.ToOperationDataString());
            Assert.Equal("[fa:x]T(a b)||operation=open&datatype=text&data=a%20b%26中&action=act&k=v", item.ToFullOperationString("||"));
            Assert.Equal("----", new CommonOperationItem { IsSeparator = true }.ToOperationDataString());

            // The round trip keeps Data, but the description's line break comes back as a space.
            var back = CommonOperationItem.ParseLine(item.ToFullOperationString(), true);
            Assert.Equal(("T", "a b", "a b&中", "v"), (back.Title, back.Description, back.Data, back.ExtraData["k"]));
        }

        [Fact]
        public void ToIndentString_RoundTripsChildren()
        {
            var items = CommonOperationItem.ParseLinesWithSubItems("P\n  C|c\n    D|d\n----\nQ|q", true);
            // true writes data as given; false writes the query form with an empty operation, and
            // both parse back to the same tree.
            Assert.Equal("P\n  C|c\n    D|d\n----\nQ|q\n", CommonOperationItem.ToIndentString(items, true).Replace("\r\n", "\n"));
            var text = CommonOperationItem.ToIndentString(items, false);
            Assert.StartsWith("P" + Environment.NewLine + "  C|operation=&data=c", text);
            var again = CommonOperationItem.ParseLinesWithSubItems(text, true);
            Assert.Equal("d", again[0].Children[0].Children[0].Data);
            Assert.True(again[1].IsSeparator);
        }

        [Fact]
        public void LoadDefaultParams_FillsOnlyEmptyFields_AndCopyPropsToSharesExtraData()
        {
            var item = CommonOperationItem.ParseLine("T|operation=set&k=old", true);
            // Only empty fields are filled, with keys matched case-insensitively: Operation keeps
            // "set" and k keeps "old".
            item.LoadDefaultParams("Operation=def&data=d&spname=sp&k=new&j=1");
            Assert.Equal(("set", "d", "sp", "old", "1"), (item.Operation, item.Data, item.SpName, item.ExtraData["k"], item.ExtraData["j"]));
            // A second call changes nothing, not even keys that are still absent.
            item.LoadDefaultParams("data=ignored&z=1");
            Assert.False(item.ExtraData.ContainsKey("z"));

            var copy = new CommonOperationItem();
            item.CopyPropsTo(copy);
            Assert.Equal((item.Title, item.Operation, item.Data, item.OriginText), (copy.Title, copy.Operation, copy.Data, copy.OriginText));
            // The copy shares the same ExtraData instance, so edits through either item show in
            // both.
            Assert.Same(item.ExtraData, copy.ExtraData);
        }
    }
}
