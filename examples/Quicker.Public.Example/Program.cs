using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quicker.Public.Entities;
using Quicker.Public.Searching;

// Parses an indented menu text, then searches it through a small SearchPlugin.
namespace Quicker.Public.Example
{
    class MenuSearchPlugin : SearchPlugin
    {
        /// <summary>
        /// This stays empty until ApplySettings runs, so a search before then gives only the info
        /// result.
        /// </summary>
        private IList<CommonOperationItem> _items = new List<CommonOperationItem>();

        public override SearchPluginSettings DefaultSettings => new SearchPluginSettings();
        public override PluginInfo PluginInfo => new PluginInfo();
        public override string Id => "menu-search";
        public override string DefaultItemIcon => "fa:Light_Bars";
        public override SearchResultOperationType EnterSelectOperation => SearchResultOperationType.None;
        public override SearchResultOperationType CtrlEnterOperation => SearchResultOperationType.None;
        public override void ProcessResult(SearchResultItem resultItem, QueryContext context) { }

        // The menu text comes from the plug-in's custom settings.
        public override void ApplySettings()
        {
            _items = CommonOperationItem.ParseLinesWithSubItems(_settings.CustomSettings["menu"], true);
        }

        public override IList<SearchResultItem> DoSearch(QueryContext queryContext, CancellationToken cancellationToken)
        {
            // Only one level of sub-items is added; parents stay searchable, but grandchildren are
            // not.
            var all = _items.Concat(_items.Where(x => x.Children != null).SelectMany(x => x.Children));
            // Titles are lower-cased before matching, so a search word matches only if it is in
            // lower case too. Every word must occur, and separators never match.
            var found = all.Where(x => !x.IsSeparator && queryContext.SearchWords.All(w => x.Title.ToLower().Contains(w)))
                .Select(x => new SearchResultItem { Title = x.Title, Description = x.Description, Icon = x.Icon.Length > 0 ? x.Icon : DefaultItemIcon, TextData = x.Data })
                .ToList();
            // The result is never empty: with no match, one info item carries the original search
            // text.
            return found.Count > 0 ? found : new List<SearchResultItem> { CreateInfoResult("没有结果", queryContext.OriginSearch) };
        }
    }

    static class Program
    {
        static void Main()
        {
            // The indented lines sit under 工具, and "----" is a separator line; the printout below
            // shows how the parser reads each part.
            var menu = "[fa:Light_Globe]打开网站(浏览器)|operation=open&data=https://example.com\n"
                     + "工具\n"
                     + "  计算器|operation=run&data=calc.exe\n"
                     + "  记事本 Notepad|operation=run&data=notepad.exe\n"
                     + "----\n"
                     + "退出";
            Console.WriteLine("Parsed menu:");
            foreach (var item in CommonOperationItem.ParseLinesWithSubItems(menu, true))
            {
                Print(item, 1);
            }

            var plugin = new MenuSearchPlugin();
            // The menu reaches the plug-in only through the "menu" custom setting, which
            // ApplySettings reads.
            plugin.Init(new SearchPluginInitContext { Settings = new SearchPluginSettings { CustomSettings = new Dictionary<string, string> { ["menu"] = menu } } });
            foreach (var search in new[] { "NOTE", "计算", "xyz" })
            {
                var context = new QueryContext();
                context.SetSearch(search, true);
                Console.WriteLine($"Search \"{search}\" (global: {context.IsGlobalSearch}):");
                foreach (var result in plugin.DoSearch(context, CancellationToken.None))
                {
                    Console.WriteLine($"  {result.Title} [{result.Icon}] {result.Description} {result.TextData}");
                }
            }
        }

        static void Print(CommonOperationItem item, int level)
        {
            var text = item.IsSeparator ? "----" : $"{item.Title} [{item.Icon}] tip={item.Description} operation={item.Operation} data={item.Data}";
            // Two spaces of indent per level.
            Console.WriteLine(new string(' ', level * 2) + text);
            // Null Children counts as no sub-items.
            foreach (var child in item.Children ?? new List<CommonOperationItem>())
            {
                Print(child, level + 1);
            }
        }
    }
}
