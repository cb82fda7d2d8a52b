namespace Quicker.Public.Searching
{
    /// <summary>
    /// 搜索窗口
    /// </summary>
    public interface ISearchWindow
    {
    }
}
