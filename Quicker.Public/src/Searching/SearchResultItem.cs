/*
 * Data for one search result row: titles, description, icons, score, an optional text payload,
 * match positions and a SubmitAction callback. It implements INotifyPropertyChanged, but change
 * events fire only when OnPropertyChanged is invoked; setting these auto-properties raises none by
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Quicker.Public.Annotations;

namespace Quicker.Public.Searching
{
    public class SearchResultItem : INotifyPropertyChanged
    {
        /// <summary>
        /// 搜索条目的上下文（存储于其相关插件信息）
        /// </summary>
        public QueryContext QueryContext { get; set; }

        /// <summary>
        /// 搜索条目标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 第二个标题
        /// </summary>
        public string SecondaryTitle { get; set; }

        /// <summary>
        /// 搜索条目描述（第二标题）
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 补全功能的时候的文本
        /// </summary>
        public string CompletionText { get; set; }

        /// <summary>
        /// 图标左下角显示的文本，仅支持一个字母
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 描述后面的卷标，比如 当前位置
        /// </summary>
        public string DescriptionPostfix { get; set; }

        /// <summary>
        /// 操作SearchResultItem时候的附属数据
        /// </summary>
        public Object Tag { get; set; }

        /// <summary>
        /// 用于存储文本数据，复制/剪切等的时候使用
        /// </summary>
        public string TextData { get; set; }

        /// <summary>
        /// 文本数据类型，Plain/HTML
        /// </summary>
        public string TextDataType { get; set; }

        /// <summary>
        /// CreateWarningResult and CreateInfoResult fill this with a fallback string when given a
        /// null icon.
        /// </summary>
        public string Icon { get; set; }

        public string SecondaryIcon { get; set; }

        /// <summary>
        /// A double, so history rows can hold fractional values such as 498.5 (500 minus elapsed
        /// days). Larger values rank first.
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// 表示当前搜索结果是否存储于历史记录
        /// </summary>
        public bool IsHistoryItem { get; set; }

        public double WeightedScore { get; set; }

        public string HistoryData { get; set; }

        /// <summary>
        /// Null unless set, so readers must check before iterating; the same holds for
        /// DescriptionMatchPositions.
        /// </summary>
        public IList<int> TitleMatchPositions { get; set; }

        public IList<int> DescriptionMatchPositions { get; set; }

        /// <summary>
        /// Raised only through OnPropertyChanged, with the caller's member name as the property
        /// name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null unless assigned. The SearchPlugin warning and info helpers set it to a delegate
        /// that returns false.
        /// </summary>
        public Func<bool> SubmitAction { get; set; }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional invoke skips raising when no handler is subscribed.
            // CallerMemberName fills propertyName with the calling member's name when it is
            // omitted.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
