// Replaces AvalonEdit's highlighting definitions (ICSharpCode.AvalonEdit.Highlighting): the loader
// reads an XSHD definition's name, named colours, rules and spans into a definition object. The
// stand-in's editor keeps it but cannot colour its text; references to other definitions
// (ruleSet="Other/...") are not followed.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }

        /// <summary>Each rule's pattern with the brush of the text it matches (null: none).</summary>
        IList<KeyValuePair<Regex, Brush>> Rules { get; }
    }

    public sealed class HighlightingManager
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }

    internal class XshdDefinition : IHighlightingDefinition
    {
        public string Name { get; set; }
        public IList<KeyValuePair<Regex, Brush>> Rules { get; } = new List<KeyValuePair<Regex, Brush>>();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            XElement root = XDocument.Load(reader).Root;
            XNamespace ns = root.Name.Namespace;
            var colors = root.Elements(ns + "Color").ToDictionary(c => (string)c.Attribute("name"), c => (string)c.Attribute("foreground"));
            var definition = new XshdDefinition { Name = (string)root.Attribute("name") };
            foreach (XElement e in root.Elements(ns + "RuleSet").Elements())
            {
                string pattern = e.Name == ns + "Rule" ? e.Value.Trim()
                    : e.Name == ns + "Span" ? "(" + e.Element(ns + "Begin")?.Value.Trim() + ")(.|\\n)*?(" + e.Element(ns + "End")?.Value.Trim() + "|$)"
                    : null;
                if (pattern == null) continue;
                string color = (string)e.Attribute("foreground")
                               ?? (colors.TryGetValue((string)e.Attribute("color") ?? "", out var named) ? named : null);
                Brush brush = color == null ? null : (Brush)new BrushConverter().ConvertFromInvariantString(color);
                definition.Rules.Add(new KeyValuePair<Regex, Brush>(new Regex(pattern, RegexOptions.Multiline), brush));
            }
            return definition;
        }
    }
}
