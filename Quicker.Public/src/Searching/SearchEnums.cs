namespace Quicker.Public.Searching
{
    /// <summary>
    /// 检索插件的触发模式
    /// </summary>
    public enum SearchPluginTriggerMode
    {
        /// <summary>
        /// 以触发词（前缀）触发
        /// </summary>
        Prefix
    }

    /// <summary>
    /// 检索结果的操作类型
    /// </summary>
    public enum SearchResultOperationType
    {
        None
    }
}
