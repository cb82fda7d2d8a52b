using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quicker.Public.Entities;
using Quicker.Public.Extensions;
using Quicker.Public.Searching;
using Quicker.Utilities.Pinyin;
using Xunit;

namespace Quicker.Tests.Public
{
    public class SearchTests
    {
        /// <summary>
        /// Minimal plugin. History support can be switched off through History. Applied records the
        /// condition that ApplySettings saw, so the test can observe Init and UpdateSettings.
        /// </summary>
        private class HistoryPlugin : SearchPlugin
        {
            public bool History = true;
            public string Applied;
            public override SearchPluginSettings DefaultSettings => new SearchPluginSettings();
            public override PluginInfo PluginInfo => new PluginInfo();
            public override string Id => "history";
            public override string DefaultItemIcon => "fa:Light_Clock";
            public override SearchResultOperationType EnterSelectOperation => SearchResultOperationType.None;
            public override SearchResultOperationType CtrlEnterOperation => SearchResultOperationType.None;
            public override bool IsSupportHistory => History;
            public override void ProcessResult(SearchResultItem resultItem, QueryContext context) { }
            public override IList<SearchResultItem> DoSearch(QueryContext queryContext, CancellationToken cancellationToken) => EmptyResults;
            public override void ApplySettings() => Applied = _settings.GlobalSearchCondition;

            /// <summary>
            /// An entry with no HistoryData gives no result, so it is dropped from the empty-search
            /// list rather than shown blank.
            /// </summary>
            public override SearchResultItem GetResultFromHistoryItem(SearchHistoryItem historyItem)
                => historyItem.HistoryData == null ? null : new SearchResultItem { Title = historyItem.HistoryData, Score = 1 };
        }

        [Fact]
        public void InitAndUpdateSettings_StoreSettingsThenApplyThem()
        {
            var plugin = new HistoryPlugin();
            plugin.Init(new SearchPluginInitContext { Settings = new SearchPluginSettings { GlobalSearchCondition = "img" } });
            Assert.Equal("img", plugin.Applied);
            plugin.UpdateSettings(new SearchPluginSettings { GlobalSearchCondition = "doc" });
            Assert.Equal("doc", plugin.Applied);
            // The default GetImmediateResults returns null, not an empty list.
            Assert.Null(plugin.GetImmediateResults(new QueryContext()));
        }

        [Fact]
        public void GetResultsForEmptySearch_ScoresHistoryByAge()
        {
            var plugin = new HistoryPlugin();
            // Read once so that both entries' ages are measured from the same instant.
            var now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            var history = new List<SearchHistoryItem>
            {
                new SearchHistoryItem { HistoryData = "old", LastSelectTime = now - 36 * 3600 * 1000L },
                new SearchHistoryItem { HistoryData = null, LastSelectTime = now },
            };
            var results = plugin.GetResultsForEmptySearch(new QueryContext(), history, CancellationToken.None, true).ToList();
            var result = Assert.Single(results);
            Assert.Equal("old", result.Title);
            Assert.True(result.IsHistoryItem);
            // A 36-hour-old entry with base score 1 must land just under 498.5. The narrow range
            // allows for the time that passes between reading now and the call.
            Assert.InRange(result.Score, 498.49, 498.5);

            // With history off, the shared EmptyResults instance comes back, even when the history
            // list is null.
            plugin.History = false;
            Assert.Same(SearchPlugin.EmptyResults, plugin.GetResultsForEmptySearch(new QueryContext(), null, CancellationToken.None, true));
        }

        [Fact]
        public void WarningAndInfoResults_UseDefaultIconsAndSubmitNothing()
        {
            var warning = SearchPlugin.CreateWarningResult("警告", "说明");
            var info = SearchPlugin.CreateInfoResult("提示", "说明", "fa:x");
            Assert.Equal(("警告", "说明", "fa:Light_Question:#ebb134"), (warning.Title, warning.Description, warning.Icon));
            Assert.Equal("fa:x", info.Icon);
            // An empty icon falls back to the default info icon, just as the omitted one does for
            // warnings.
            Assert.Equal("fa:Light_InfoCircle:#2DAA0F", SearchPlugin.CreateInfoResult("a", "b", "").Icon);
            // Both kinds are informational only, so submitting them does nothing and reports
            // false.
            Assert.False(warning.SubmitAction());
            Assert.False(info.SubmitAction());
        }

        [Fact]
        public void QueryContext_SetSearchFoldsCaseAndSplitsWords()
        {
            var context = new QueryContext();
            // Search is lower-cased but keeps its spaces. Words split on runs of whitespace and
            // drop the empty pieces. SearchCharInfo is taken from the folded text, so
            // HasUpperLetter is false.
            context.SetSearch(" Ab  中文 ", true);
            Assert.Equal((" Ab  中文 ", " ab  中文 "), (context.OriginSearch, context.Search));
            Assert.Equal(new[] { "Ab", "中文" }, context.OriginSearchWords);
            Assert.Equal(new[] { "ab", "中文" }, context.SearchWords);
            Assert.True(context.SearchCharInfo.HasCn && !context.SearchCharInfo.HasUpperLetter);
            Assert.False(context.IsEmptySearch);

            context.SetSearch("Ab", false);
            Assert.Equal("Ab", context.Search);
            // Without folding, one word array instance serves both properties.
            Assert.Same(context.OriginSearchWords, context.SearchWords);
            // Null counts as an empty search and gives an empty word list.
            context.SetSearch(null, true);
            Assert.True(context.IsEmptySearch);
            Assert.Empty(context.SearchWords);
        }

        [Fact]
        public void QueryContext_IsGlobalSearchWithoutOrWithTriggerWord()
        {
            var context = new QueryContext();
            // A context is global when it has no plugin item, or when its item has no trigger
            // word.
            Assert.True(context.IsGlobalSearch);
            context.PluginItem = new SearchPluginItem();
            Assert.True(context.IsGlobalSearch);
            context.PluginItem.TriggerWord = "g";
            Assert.False(context.IsGlobalSearch);
            Assert.Equal("g", context.TriggerWord);
        }

        [Fact]
        public void CustomSearchResultItem_FromCommonOperationItemCopiesProperties()
        {
            // Line format is "[icon]title(description)|query". The item shares the same ExtraData
            // instance rather than a copy, and starts with score 0.
            var source = CommonOperationItem.ParseLines("[fa:x]运行(说明)|operation=run&data=d&k=v", true, true).Single();
            var item = CustomSearchResultItem.FromCommonOperationItem(source);
            Assert.Equal(("fa:x", "运行", "说明", "run", "d"), (item.Icon, item.Title, item.Description, item.Operation, item.Data));
            Assert.Same(source.ExtraData, item.ExtraData);
            Assert.Equal(0, item.Score);
        }

        [Fact]
        public void StringCharInfo_And_HasCnChar()
        {
            // Words split on the space only, so the tab stays inside "中1\t". The tab still sets
            // HasSpace.
            var info = new StringCharInfo("Ab 中1\t");
            Assert.True(info.HasCn && info.HasUpperLetter && info.HasLowerLetter && info.HasSpace && info.HasNumber);
            Assert.True(info.IsMixed && !info.AllCn && !info.AllEn);
            Assert.Equal(new[] { "Ab", "中1\t" }, info.Words);
            Assert.True(info.HasMultiWords());

            // Digits and full-width punctuation do not stop text from counting as all Chinese.
            // Likewise "12!" counts as all English.
            var cn = StringCharInfo.GetInfo("中文123，");
            Assert.True(cn.AllCn && !cn.IsMixed && !cn.HasMultiWords());
            Assert.True(new StringCharInfo("a\tb").HasSpace);
            Assert.False(new StringCharInfo("a\tb").HasMultiWords());
            Assert.True(new StringCharInfo("12!").AllEn);

            // U+3400 counts as Chinese. Full-width punctuation and half-width katakana do not.
            Assert.True("abc㐀".HasCnChar());
            Assert.False("abc，ｱ".HasCnChar());
        }
    }
}
