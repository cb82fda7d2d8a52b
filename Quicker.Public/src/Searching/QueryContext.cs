using System;
using Quicker.Public.Utilities.Pinyin;
using Quicker.Utilities.Pinyin;

namespace Quicker.Public.Searching
{
    /// <summary>
    /// 搜索上下文
    /// </summary>
    public class QueryContext
    {
        public bool IsCtrlDown { get; set; }

        public bool IsShiftDown { get; set; }

        public bool IsAltDown { get; set; }

        public bool IsWinDown { get; set; }

        /// <summary>
        /// 搜索框内容，比如 `#sd`
        /// </summary>
        public string RawQuery { get; set; }

        /// <summary>
        /// 搜索的原始关键词，未做处理的字符串（比如有可能需要全部转化为小写），比如 `_jpg 文件`
        /// </summary>
        public string OriginSearch { get; private set; }

        /// <summary>
        /// 设置搜索词
        /// </summary>
        public void SetSearch(string originSearch, bool ignoreCaseQuery)
        {
            // Null becomes empty so ToLower and Split below never see null, and IsEmptySearch is
            // then true.
            if (originSearch == null) originSearch = "";

            OriginSearch = originSearch;
            Search = ignoreCaseQuery ? originSearch.ToLower() : originSearch;
            // Rebuilt on every call so it always describes the current Search.
            SearchCharInfo = new StringCharInfo(Search);

            // When case is kept, or lowering changed nothing, both word lists are equal, so the
            // split below is reused.
            bool searchEqualOriginSearch = !ignoreCaseQuery || string.Equals(Search, OriginSearch);
            // Splits on spaces only and drops empties: "a  b " gives ["a","b"]. Tabs stay inside
            // words.
            OriginSearchWords = OriginSearch.Split(new []{' '}, StringSplitOptions.RemoveEmptyEntries);
            // Can be the very same array instance as OriginSearchWords.
            SearchWords = searchEqualOriginSearch ? OriginSearchWords : Search.Split(new []{' '}, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 搜索关键词，基于原始的搜索关键词（原始的搜索关键词可能需要经过一些处理，如小写等）
        /// <para>搜索中会使用这个变量，而不直接用<see cref="OriginSearch"/>, 因为加入了不区分大小写的选项，所以需要做一些处理</para>
        /// </summary>
        public string Search { get; set; }

        /// <summary>
        /// <see cref="Search"/>的字符信息，如长度，多个字符信息等，为了提升查询速度就事先计算出来了
        /// </summary>
        public StringCharInfo SearchCharInfo { get; private set; }


        /// <summary>
        /// <see cref="Search"/>的被按空格切分后的字符串数组
        /// </summary>
        public string[] SearchWords { get; private set; }

        /// <summary>
        /// <see cref="OriginSearch"/>的被按空格切分后的字符串数组
        /// </summary>
        public string[] OriginSearchWords { get; private set; }

        /// <summary>
        /// 搜索窗口
        /// </summary>
        public ISearchWindow SearchWindow { get; set; }

        /// <summary>
        /// 是否是一个搜索插件触发近来的搜索
        /// </summary>
        public SearchPluginItem PluginItem { get; set; }

        /// <summary>
        /// 用于TextBox更改有一个唯一标识（存储在Tag里）
        /// </summary>
        public int QuerySerial { get; set; }

        /// <summary>
        /// 唯一的标识，常用户UI做ID验证来确保没有过期
        /// </summary>
        public int SearchSession { get; set; }

        /// <summary>
        /// Throws when PluginItem is null.
        /// </summary>
        public string TriggerWord => PluginItem.TriggerWord;

        /// <summary>
        /// 是否是全局的搜索（自己触发的，直接输入搜索词）
        /// </summary>
        public bool IsGlobalSearch => string.IsNullOrEmpty(PluginItem?.TriggerWord);


        /// <summary>
        /// 搜索窗口搜索关键词是否为空
        /// </summary>
        public bool IsEmptySearch => string.IsNullOrEmpty(Search);

        /// <summary>
        /// 搜索执行的时候的前台窗口的进程名，比如"chrome"
        /// </summary>
        public string CurrentExe { get; set; }
    }
}
