using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Quicker.Public.Extensions;
using Xunit;

namespace Quicker.Tests.Public
{
    public class CommonExtensionsTests
    {
        /// <summary>
        /// Red has a Display name, Green only a Description, Blue neither, so each fallback is
        /// covered.
        /// </summary>
        private enum Color3
        {
            [Display(Name = "红色")] Red,
            [Description("旧")] Green,
            Blue
        }

        private class Sample
        {
            public string Name { get; set; }
            public string Note { get; set; }
        }

        [Fact]
        public void Collections()
        {
            // A null collection counts as having no data instead of throwing.
            Assert.False(((ICollection<int>)null).HasData());
            Assert.False(new List<int>().HasData());
            IList<int> list = new Collection<int> { 1 };
            list.AddMulti(2, 3);
            list.AddRange(new[] { 4, 5 });
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list);
            Assert.Equal(new[] { 4, 5 }, list.TakeLast(2));
            // Asking for more items than exist returns the whole list; a negative count throws.
            Assert.Equal(list, list.TakeLast(9));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.TakeLast(-1));
            Assert.Throws<ArgumentNullException>(() => list.AddRange(null));
            Assert.Equal("1,2,3,4,5", list.JoinToString(","));
            Assert.Equal("", ((int[])null).JoinToString());
            Assert.True(3.IsAny(1, 3) && !3.IsAny(1, 2));
        }

        [Fact]
        public void DictionaryAndQueryString()
        {
            var dict = new Dictionary<string, object> { ["a b"] = "1&2", ["n"] = null };
            // Keys and values are URL-escaped by default and null becomes an empty value; (false,
            // false) turns escaping off.
            Assert.Equal("a%20b=1%262&n=", dict.ToQueryString());
            Assert.Equal("a b=1&2&n=", dict.ToQueryString(false, false));
            var parsed = "a=1&a=2&b=%E4%B8%AD".QueryStringToDict();
            // A repeated key is joined with commas: a=1&a=2 gives "1,2".
            Assert.Equal(("1,2", "中"), (parsed["a"], parsed["b"]));
            Assert.Empty("".QueryStringToDict());
            // Text with no '=' at all throws, but a bad pair after a good one is dropped (next
            // line).
            Assert.Throws<InvalidDataException>(() => "abc".QueryStringToDict());
            Assert.Equal(new[] { "a" }, "a=1&abc".QueryStringToDict().Keys);

            var target = new Dictionary<string, object> { ["a"] = 1 };
            // With false, existing keys are kept and only new ones are added; the default
            // overwrites.
            target.MergeFrom(new Dictionary<string, object> { ["a"] = 2, ["b"] = 3 }, false);
            Assert.Equal((1, 3), (target["a"], target["b"]));
            target.MergeFrom(new Dictionary<string, object> { ["a"] = 2 });
            Assert.Equal(2, target["a"]);
            Assert.Equal(2, target.ToIgnoreCase()["A"]);
            Assert.Equal(9, target.GetValueOrDefault("x", 9));
            Assert.Equal(8, target.GetValueOrDefault("x", () => (object)8));

            Assert.Equal(new Dictionary<string, object> { ["Name"] = "n", ["Note"] = null }, new Sample { Name = "n" }.ToDictionary());
            Assert.Equal("v", new NameValueCollection { ["k"] = "v" }.ToDictionary()["k"]);
            // JSON integers come back as long, not int.
            Assert.Equal(2L, ((Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject("{\"x\":2}")).ToDictionary()["x"]);
            // ToDictionary returns a copy, so adding to it leaves the source unchanged.
            var copy = target.ToDictionary();
            copy["z"] = 1;
            Assert.False(target.ContainsKey("z"));
        }

        [Fact]
        public void DataRowConversion()
        {
            var table = new DataTable();
            table.Columns.Add(new DataColumn("Id", typeof(int)) { AutoIncrement = true });
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Upper", typeof(string), "Name + '!'");
            // Null for the AutoIncrement column lets the table assign Id 0.
            var row = table.Rows.Add(null, "a");
            row["Name"] = DBNull.Value;
            Assert.Null(row.ToDict()["Name"]);
            // Id (AutoIncrement) and Upper (expression) ignore the given values; Upper is
            // recomputed from Name as "b!".
            row.UpdateFromDict(new Dictionary<string, object> { ["Id"] = 99, ["Name"] = "b", ["Upper"] = "x" });
            Assert.Equal(new Dictionary<string, object> { ["Id"] = 0, ["Name"] = "b", ["Upper"] = "b!" }, row.ToDict());
            Assert.Equal("b", table.ToObjectList().Single()["Name"]);
            // A null table gives an empty list, not an exception.
            Assert.Empty(((DataTable)null).ToObjectList());
        }

        [Fact]
        public void Enums()
        {
            Assert.True(Color3.Red.IsAny(Color3.Blue, Color3.Red));
            Assert.Equal("红色", Color3.Red.GetEnumDisplayName());
            Assert.Equal("Blue", Color3.Blue.GetEnumDisplayName());
            Assert.Equal("旧", Color3.Green.GetAttributeOfType<DescriptionAttribute>().Description);
            Assert.Null(Color3.Blue.GetAttributeOfType<DescriptionAttribute>());
            // Next and Prev stay at the ends unless passed true, which wraps: Blue.Next() is Blue,
            // Blue.Next(true) is Red.
            Assert.Equal((Color3.Green, Color3.Red, Color3.Blue), (Color3.Red.Next(), Color3.Blue.Next(), Color3.Blue.Next(true)));
            Assert.Equal((Color3.Red, Color3.Blue, Color3.Red), (Color3.Green.Prev(), Color3.Red.Prev(), Color3.Red.Prev(true)));
            // Calling it on a non-enum type throws ArgumentException.
            Assert.Throws<ArgumentException>(() => 1.Next());
        }

        [Fact]
        public void Json()
        {
            var sample = new Sample { Name = "n" };
            // Null serializes to "" rather than "null".
            Assert.Equal("", ((object)null).ToJson());
            Assert.Equal("{\"Name\":\"n\",\"Note\":null}", sample.ToJson());
            Assert.Equal("{\"name\":\"n\"}", sample.ToJson(ignoreNull: true, camelCase: true));
            Assert.Equal("{\"name\":\"n\"}", sample.ToCamelCaseJson());
            Assert.Contains(Environment.NewLine, sample.ToJson(indent: true));
            Assert.Equal("n", "{\"Name\":\"n\"}".JsonToObject<Sample>().Name);
            Assert.Equal("n", ((Sample)"{\"Name\":\"n\"}".JsonToObject(typeof(Sample))).Name);
            // Surrounding whitespace is allowed, brackets must match, and blank text is not JSON.
            Assert.True(" [1] ".IsPossibleJson() && "{}".IsPossibleJson());
            Assert.False("[1}".IsPossibleJson() || " ".IsPossibleJson());
        }

        [Fact]
        public void EncodingAndEscaping()
        {
            Assert.Equal("YWI=", "ab".EncodeToBase64String());
            // Missing padding is accepted, but a single character throws.
            Assert.Equal("ab", "YWI".DecodeBase64String());
            Assert.Throws<FormatException>(() => "Y".DecodeBase64String());
            Assert.True("YWI=".IsBase64() && !"a-b".IsBase64());
            Assert.Equal("a%20b%2B", "a b+".UrlEncode());
            Assert.Equal("a b+", "a%20b%2B".UnescapeDataString());
            // UrlDecode turns '+' into a space; UnescapeDataString keeps it.
            Assert.Equal("a b ", "a+b%20".UrlDecode());
            Assert.Equal("a%20b", "a b".EscapeUriString());
            var longText = new string('é', 140000);
            // A 140,000-char input must be escaped in full, each 'é' as two UTF-8 bytes.
            Assert.Equal(string.Concat(Enumerable.Repeat("%C3%A9", 140000)), longText.EscapeUriDataString());
            Assert.Equal("&lt;a&gt;", "<a>".HtmlEncode());
            Assert.Equal("<a>", "&lt;a&gt;".HtmlDecode());
            Assert.Equal("a\\\"\\\\\\n\\u0001\\u001f中", "a\"\\\n\u0001\u001f中".Ecape());
            Assert.Equal("a\"\n", "a\\\"\\n".Unescape());
            Assert.Equal("\n", "\n".Ecape());
            // Full-width conversion includes the space, which becomes the ideographic space.
            Assert.Equal("Ａ１　", "A1 ".ToSBC());
            Assert.Equal("A1 ", "Ａ１　".ToDBC());
        }

        [Fact]
        public void StringInspectionAndSplitting()
        {
            // By default empty lines are dropped and both \r\n and \n split; false keeps empty
            // entries.
            Assert.Equal(new[] { "a", "b", "c" }, "a\r\nb\n\nc".SplitToList());
            Assert.Equal(new[] { "a", "", "b" }, "a,,b".SplitToList(false, ','));
            Assert.Equal(new[] { "a", "b", "c" }, "a||b;c".SplitToList("||", ";"));
            Assert.Empty("".SplitToList(","));
            Assert.Null("".SplitToListOrNull(','));
            // An empty string counts as one line, and a trailing newline starts a second.
            Assert.Equal((1, 2, 3), ("".GetLineCount(), "a\n".GetLineCount(), "a\r\nb\nc".GetLineCount()));
            // The leading bool means ignore case.
            Assert.True("Abc".StartsWithAny(true, "x", "ab") && !"Abc".StartsWithAny(false, "ab"));
            Assert.True("abc".EndsWithAny(false, "bc") && "abC".EndsWithAny(StringComparison.OrdinalIgnoreCase, "bc"));
            Assert.True("abc".EqualsAny(true, "x", "ABC") && "abc".ContainsAny("x", "b") && !"".ContainsAny("a"));
            // Matches only at the start of a line, not after a space; GetLineStartWith returns the
            // first match.
            Assert.True("x\r\nkey=1".HasLineStartWith("key") && !"x key".HasLineStartWith("key"));
            Assert.Equal("key=1", "x\r\n\r\nkey=1\nkey=2".GetLineStartWith("key"));
            Assert.True('中'.IsChinese() && !'a'.IsChinese());

            // Trailing ';' and '.' are not part of the URL, but '&' inside a query is.
            Assert.Equal(new[] { "http://a.com/x?a=1&b=2", "https://b.cn/y" }, "见 http://a.com/x?a=1&b=2; 和 https://b.cn/y.".ExtractUrls());

            // Counts text elements, so the emoji is one. A negative start counts from the end,
            // length 0 means to the end, and a negative length leaves that many off the end.
            Assert.Equal("😀中", "a😀中文".SubStringByTextElements(1, 2));
            Assert.Equal("中文", "a😀中文".SubStringByTextElements(-2, 0));
            Assert.Equal("😀", "a😀中文".SubStringByTextElements(1, -2));
            Assert.Equal("", "abc".SubStringByTextElements(5, 1));
            Assert.Throws<InvalidOperationException>(() => "ab".SubStringByTextElements(0, -3));

            // With a limit of 8 the result is 5 chars plus "..."; null stays null.
            Assert.Equal(("ab", "abcde...", null), ("ab".ToShortString(8), "abcdefghij".ToShortString(8), ((string)null).ToShortString(3)));
            Assert.Throws<InvalidDataException>(() => "ab".ToShortString(2));
            Assert.Equal(("ab-ab-ab", ""), ("ab".RepeatString(3, "-"), "ab".RepeatString(0)));
            Assert.Throws<ArgumentOutOfRangeException>(() => "ab".RepeatString(-1));
        }

        [Fact]
        public void DefaultingAndConversion()
        {
            // Or treats "" as missing; OrNull turns "" into null.
            Assert.Equal(("b", "a", null), ("".Or("b"), "a".Or("b"), "".OrNull()));
            Assert.Equal("g", ((string)null).Or(() => "g"));
            // For numbers, 0 counts as missing.
            Assert.Equal((5, 3), (0.Or(5), 3.Or(() => 7)));
            Assert.True(0.IsDefault() && !DateTime.Now.IsDefault());
            // Unparsable or empty text gives 0.
            Assert.Equal((12, 0, 0), ("12".TryConvertToInt(), "x".TryConvertToInt(), "".TryConvertToInt()));
            Assert.True("YES".ConvertToBoolean() && "是".ConvertToBoolean());
            // Case is ignored and "是" counts as true, but a leading space makes it false.
            Assert.False("no".ConvertToBoolean() || " 1".ConvertToBoolean());
            // A space before '%' is allowed: "50 %" gives 0.5.
            Assert.Equal(0.5, "50 %".PercentToDouble());
            Assert.Equal("Hello World", "hello world".ToTitleCase());
            var anon = new { A = 1 };
            Assert.Equal(1, ((object)anon).CastTo(anon).A);
            Assert.True(((object)anon).IsAnonymousType() && !new Sample().IsAnonymousType());
        }

        [Fact]
        public void DateAndTime()
        {
            Assert.Equal("刚刚", DateTime.Now.ToFriendlyString());
            // Minutes are truncated: 5.5 minutes ago shows 5. Older times combine hours and
            // minutes, then days and hours, and old dates show a full timestamp.
            Assert.Equal("5分钟前", DateTime.Now.AddMinutes(-5.5).ToFriendlyString());
            Assert.Equal("2小时5分钟前", DateTime.Now.AddMinutes(-125.5).ToFriendlyString());
            Assert.Equal("1天3小时前", DateTime.Now.AddHours(-27.5).ToFriendlyString());
            var old = new DateTime(2020, 1, 2, 3, 4, 0, DateTimeKind.Local);
            Assert.Equal("2020-01-02 03:04", old.ToFriendlyString());
            var utc = new DateTime(2020, 1, 1, 0, 0, 1, DateTimeKind.Utc);
            // Seconds since the Unix epoch; milliseconds are the same times 1000.
            Assert.Equal((1577836801L, 1577836801000L), (utc.ToUnixTimeSeconds(), utc.ToUnixTimeMilliseconds()));
        }

        [Fact]
        public void ImageToBase64()
        {
            using (var bitmap = new Bitmap(2, 2))
            {
                bitmap.SetPixel(0, 0, Color.Red);
                // true adds the data URI prefix; "jpg" maps to image/jpeg.
                var text = bitmap.ToBase64String("jpg", true);
                Assert.StartsWith("data:image/jpeg;base64,/9j/", text);
                // An unknown format name falls back to PNG; a null image gives "".
                Assert.StartsWith("iVBORw0KGgo", bitmap.ToBase64String("unknown"));
                Assert.Equal("", ((Image)null).ToBase64String((ImageFormat)null));

                using (var stream = bitmap.ToStream(ImageFormat.Png))
                using (var back = Image.FromStream(stream))
                {
                    Assert.Equal(ImageFormat.Png, back.GetImageFormat());
                    // PNG is lossless, so the pixel must come back exactly.
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)back).GetPixel(0, 0).ToArgb());
                }
            }
        }
    }
}
