using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Quicker.Public.Searching
{
    /// <summary>
    /// 检索插件
    /// </summary>
    public interface ISearchPlugin
    {
        /// <summary>
        /// 默认触发模式
        /// </summary>
        SearchPluginTriggerMode DefaultTriggerMode { get; }
        /// <summary>
        /// 缺省触发内容
        /// 当 TriggerMode = Prefix 时可用
        /// 格式为 "ab|cd|ef"，表示检索词为 ab 或 cd 或 ef 时触发
        /// 可以包含斜杠
        /// </summary>
        string DefaultTrigger { get; }
        /// <summary>
        /// 缺省图标，如需要以标签方式使用时可用
        /// </summary>
        string DefaultIcon { get; }
        /// <summary>
        /// 回车时的行为
        /// </summary>
        SearchResultOperationType EnterSelectOperation { get; }
        /// <summary>
        /// Ctrl+回车时的行为
        /// </summary>
        SearchResultOperationType CtrlEnterOperation { get; }
        /// <summary>
        /// 处理检索
        /// </summary>
        Func<QueryContext, IEnumerable<SearchResultItem>> DoSearch { get; }
        /// <summary>
        /// 处理检索结果的右键菜单
        /// </summary>
        Action<SearchResultItem, ContextMenu, Window> ContextMenuBuilder { get; }
        /// <summary>
        /// 处理检索结果的右键菜单
        /// </summary>
        Func<SearchResultItem, IList<MenuItemInfo>> ContextMenuBuilder2 { get; }
        /// <summary>
        /// 点击右键菜单时
        /// </summary>
        Action<SearchResultItem, MenuItem> ProcessContextMenu { get; }
        /// <summary>
        /// 启动时
        /// </summary>
        void ProcessResult(SearchResultItem resultItem, QueryContext context);
    }
}
