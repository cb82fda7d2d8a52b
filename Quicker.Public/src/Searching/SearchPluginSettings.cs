/*
 * Per-plugin settings record covering enablement, trigger words, global-search options, weight, a
 * custom secondary icon and free-form string settings. A new instance starts enabled, excluded
 * from global search, weighted 1 and with history shown. Triggers starts as an empty list while
 * CustomSettings starts null.
 */
using System.Collections.Generic;

namespace Quicker.Public.Searching
{
    public class SearchPluginSettings
    {
        public string PluginId { get; set; }

        /// <summary>
        /// 是否启用；启用表示在顶部会出现插件的条目，否则完全禁用插件
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 触发词
        /// </summary>
        public IList<SearchTrigger> Triggers { get; set; } = new List<SearchTrigger>();

        /// <summary>
        /// 是否在搜索窗口中自动显示搜索结果，不用通过触发词开始
        /// <para>若开启，这里会指插件开启了全局搜索</para>>
        /// </summary>
        public bool IncludeInGlobalSearch { get; set; }

        /// <summary>
        /// Defaults to 0 and is independent of IncludeInGlobalSearch, which starts false.
        /// </summary>
        public int MinGlobalTriggerLength { get; set; } = 0;


        /// <summary>
        /// 全局搜索下搜索条件，类似于条件触发词，比如 "img"
        /// </summary>
        public string GlobalSearchCondition { get; set; }

        /// <summary>
        /// 全局搜索权重
        /// </summary>
        public double GlobalSearchWeight { get; set; } = 1;

        /// <summary>
        /// 自定义设置数据
        /// </summary>
        public IDictionary<string, string> CustomSettings { get; set; }

        /// <summary>
        /// 自定义的第二个图标，以插件默认图标为基础
        /// </summary>
        public string CustomDefaultSecondaryIcon { get; set; }
        /// <summary>
        /// On by default, unlike IncludeInGlobalSearch.
        /// </summary>
        public bool ShowSearchHistory { get; set; } = true;
    }
}
