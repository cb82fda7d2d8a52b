/*
 * Base class that search plugins derive from. It holds the plugin's current settings and defines
 * the search, result-handling and history hooks. Settings arrive through Init or UpdateSettings;
 * each stores them in _settings and then calls ApplySettings, so an override of ApplySettings
 * reads the new values. DoSearch and ProcessResult are abstract. Immediate results and history
 * conversion default to null, and empty-search results are built from history when
 * IsSupportHistory is true. Static helpers build warning and info rows whose submit action returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Quicker.Public.Annotations;
using Quicker.Public.Extensions;
using Quicker.Public.Interfaces;

namespace Quicker.Public.Searching
{
    public abstract class SearchPlugin
    {
        /// <summary>
        /// Null until Init or UpdateSettings runs. Each of them replaces it whole instead of
        /// merging.
        /// </summary>
        protected SearchPluginSettings _settings;

        /// <summary>
        /// Defaults supplied by each subclass. This is separate from _settings, which only Init or
        /// UpdateSettings fills.
        /// </summary>
        public abstract SearchPluginSettings DefaultSettings { get; }

        public abstract PluginInfo PluginInfo { get; }

        /// <summary>
        /// 插件唯一Id，注意不要冲突
        /// </summary>
        public abstract string Id { get; }

        /// <summary>
        /// 默认的条目图标
        /// </summary>
        public abstract string DefaultItemIcon { get; }

        /// <summary>
        /// 通常表示插件支持的操作类型（比如GoogleSearch插件则为打开网页，Todo插件则为添加待办），在当前插件不支持触发词的情况下，这两个属性可以决定”回车“和”Ctrl+回车“键显示的主菜单文字以及执行的操作
        /// </summary>
        public abstract SearchResultOperationType EnterSelectOperation { get; }

        /// <summary>
        /// 通常表示插件支持的操作类型（比如GoogleSearch插件则为打开网页，Todo插件则为添加待办）
        /// </summary>
        public abstract SearchResultOperationType CtrlEnterOperation { get; }

        /// <summary>
        /// 处理选中的搜索结果
        /// </summary>
        public abstract void ProcessResult(SearchResultItem resultItem, QueryContext context);

        /// <summary>
        /// 执行搜索并返回结果
        /// </summary>
        public abstract IList<SearchResultItem> DoSearch(QueryContext queryContext, CancellationToken cancellationToken);

        /// <summary>
        /// 返回是否支持在搜索结果分类里展示（条件搜索插件开启情况下）
        /// </summary>
        public virtual bool IsSupportCondition { get; } = false;

        /// <summary>
        /// 是否支持搜索历史（搜索历史中的结果是插件提供的，是<see cref="GetResultFromHistoryItem"/>方法获取到的结果）
        /// </summary>
        public virtual bool IsSupportHistory { get; } = false;

        /// <summary>
        /// 搜索插件提供的默认的第二个图标地址
        /// </summary>
        public virtual string DefaultSecondaryIcon { get; set; }

        /// <summary>
        /// 默认Shift+回车操作
        /// </summary>
        public virtual SearchResultOperationType ShiftEnterOperation { get; }

        /// <summary>
        /// 插件是否已经被初始化了
        /// </summary>
        public bool HasInitialized { get; set; }


        /// <summary>
        /// 指示插件是否支持延迟返回搜索结果，即在搜索过程中调用<see cref="DoSearch"/>获取结果
        /// <para>某些插件，比如搜索浏览器的插件可能不支持这种特性，它们只支持在开始搜索的时候设置返回搜索结果，值为<see cref="CancellationToken"/>来停
        /// 止搜索，通常应用于搜索速度较快、操作比较简单的插件：比如搜索窗口管理、模拟按键操作等</para>
        /// </summary>
        public virtual bool IsSupportDelayResult { get; } = true;

        /// <summary>
        /// The base version keeps only the context's Settings and ignores Qk. An override that
        /// skips the base call leaves _settings unset and ApplySettings uncalled.
        /// </summary>
        public virtual void Init(SearchPluginInitContext context)
        {
            _settings = context.Settings;
            // Runs after the field is assigned, so ApplySettings sees the incoming settings rather
            // than the old ones.
            ApplySettings();
        }

        /// <summary>
        /// Swaps in a new settings object and reapplies it in the same order as Init. It does not
        /// touch HasInitialized.
        /// </summary>
        public virtual void UpdateSettings(SearchPluginSettings settings)
        {
            _settings = settings;

            ApplySettings();
        }

        /// <summary>
        /// 立即更新设置
        /// </summary>
        public virtual void ApplySettings()
        {
            
        }

        /// <summary>
        /// 立即获取搜索结果（搜索之前一直存在，直接根据搜索词匹配获取的搜索结果），比如Google插件直接搜索词就有结果，其它插件没有的话可以返回<see cref="EmptyResults"/>
        /// <para>这个方法的速度最好非常快</para>
        /// </summary>
        public virtual IList<SearchResultItem> GetImmediateResults(QueryContext queryContext)
        {
            // The default returns null rather than EmptyResults, so code consuming this must
            // handle both.
            return null;
        }

        /// <summary>
        /// 基于搜索历史项转换为普通搜索结果项
        /// </summary>
        public virtual SearchResultItem GetResultFromHistoryItem(SearchHistoryItem historyItem)
        {
            // A null here makes GetResultsForEmptySearch drop that history item, because it
            // filters out null results.
            return null;
        }

        /// <summary>
        /// 当搜索关键词为空的时候（通常情况下搜索为空不需要展示结果）会调用该方法，用于插件可以自己决定空词条返回一些额外的相关结果, 当用户<see cref="SearchHistoryItem"/>存储了搜索项后，会调用<see cref="GetResultFromHistoryItem"/>把搜索历史项转换
        /// 为搜索结果项（<see cref="IsSupportHistory"/>该值必须返回true历史才会生效）
        /// <para>结果和搜索框输入相关性分值Score越大表示越优先匹配，<see cref="GetResultFromHistoryItem"/>返回的<see cref="SearchResultItem"/>搜索分值会被强制设置为500-最近访问时间/86400000 以控制优先级, 因为历史项基本上具有代表性</para>
        /// </summary>
        public virtual IEnumerable<SearchResultItem> GetResultsForEmptySearch(QueryContext queryContext, IList<SearchHistoryItem> historyItems, CancellationToken cancellationToken, bool onlyOnePlugin)
        {
            // The Select is lazy: it runs on enumeration, so scores use the time of enumeration.
            // historyItems must be non-null when IsSupportHistory is true. This base version does
            // not consult cancellationToken or onlyOnePlugin.
            return IsSupportHistory ? historyItems.Select(item =>
            {
                var result = GetResultFromHistoryItem(item);
                if (result != null)
                {
                    // The d suffix forces floating division, so partial days count. For example,
                    // an item picked 36 hours ago is 129,600,000 ms old, which is 1.5 days, giving
                    // a score of 498.5. After 500 days the score goes below zero.
                    result.Score = 500 - (DateTimeOffset.Now.ToUnixTimeMilliseconds() - item.LastSelectTime) / (24*60*60*1000d);
                    // This overwrites whatever Score GetResultFromHistoryItem set and marks the
                    // row as coming from history.
                    result.IsHistoryItem = true;
                }

                return result;
            }).Where(x=>x!=null) : EmptyResults;
        }

        /// <summary>
        /// A single List instance shared by every caller. Items added to it would appear in all
        /// later returns of EmptyResults.
        /// </summary>
        public static IList<SearchResultItem> EmptyResults { get; }= new List<SearchResultItem>();

        /// <summary>
        /// Builds a notice row whose SubmitAction returns false, falling back through Or to a fixed
        /// question icon when none is given. Score stays 0.
        /// </summary>
        public static SearchResultItem CreateWarningResult(string title, string description, string icon = null)
        {
            return new SearchResultItem() { Title = title, Description = description, Icon = icon.Or("fa:Light_Question:#ebb134"), SubmitAction = ()=>false};
        }

        /// <summary>
        /// Same shape as CreateWarningResult, differing only in its fallback icon string.
        /// </summary>
        public static SearchResultItem CreateInfoResult(string title, string description, string icon = null)
        {
            return new SearchResultItem() { Title = title, Description = description, Icon = icon.Or("fa:Light_InfoCircle:#2DAA0F"), SubmitAction = () => false };
        }
    }
}
