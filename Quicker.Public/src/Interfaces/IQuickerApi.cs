namespace Quicker.Public.Interfaces
{
    /// <summary>
    /// 提供给插件的软件接口
    /// </summary>
    public interface IQuickerApi
    {
    }
}
