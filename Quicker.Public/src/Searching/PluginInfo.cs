namespace Quicker.Public.Searching
{
    /// <summary>
    /// 插件信息
    /// </summary>
    public class PluginInfo
    {
    }
}
