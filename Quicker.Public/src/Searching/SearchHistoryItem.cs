using Quicker.Public.Extensions;
using Quicker.Public.Utilities.Pinyin;

namespace Quicker.Public.Searching
{
    /// <summary>
    /// LastSelectTime holds Unix milliseconds, since GetResultsForEmptySearch subtracts it from
    /// ToUnixTimeMilliseconds. UseCount starts at 1, and Condition starts as an empty string, never
    /// null.
    /// </summary>
    public class SearchHistoryItem
    {
        public int Id { get; set; }

        /// <summary>
        /// 搜索框的内容，比如 "#dd"
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// 上次选择的时间
        /// </summary>
        public long LastSelectTime { get; set; }

        /// <summary>
        /// 选择的次数
        /// </summary>
        public int UseCount { get; set; } = 1;

        /// <summary>
        /// 如果是条件搜索，这里的Condition表示条件搜索中的条件Id，否则为空字符串
        /// </summary>
        public string Condition { get; set; } = string.Empty;

        /// <summary>
        /// 当前历史条目的搜索结果相关的数据，比如被<see cref="SearchResultItem.Tag"/>包裹过的数据
        /// <para>这个属性搜索结果插件提供</para>
        /// </summary>
        public string HistoryData { get; set; }

        public string PlugInId { get; set; }

        /// <summary>
        /// 当前搜索历史项来自的插件
        /// 当PlugInId为CondictionSearchPlugin时，这个变量有意义，作为所选条件条目区分，其它插件则为空
        /// </summary>
        public string PluginWithCondition { get; set; }

        /// <summary>
        /// 当前活动窗口的进程名，比如chrome
        /// </summary>
        public string CurrentProcess { get; set; }

        /// <summary>
        /// 相似搜索历史的额外分值，比如 计算器的两次历史结果"3+4"和3 但他们title不同是不同的历史记录，但通常搜索显示的结果只有一个
        /// </summary>
        public int ScoreDelta { get; set; }

        /// <summary>
        /// 搜索插件生成的额外数据, 搜索插件可以存储基于当前搜索项的任意数据，该数据会随搜索项一起存储，这样，下次打开该搜索项的时候就可以基于此数据进行特殊处理
        /// </summary>
        public string ExtraData { get; set; }
    }
}
