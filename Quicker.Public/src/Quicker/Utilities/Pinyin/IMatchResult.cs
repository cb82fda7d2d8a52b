namespace Quicker.Utilities.Pinyin
{
    /// <summary>
    /// 一个字段的匹配结果
    /// </summary>
    public interface IMatchResult
    {
    }
}
