namespace Quicker.Utilities.Pinyin
{
    public static class PinyinConverter
    {
        /// <summary>
        /// 是否为汉字（与 <see cref="StringCharInfo"/> 的判断范围相同）
        /// </summary>
        public static bool IsValidCnChar(char c)
        {
            return c >= 0x3400 && c <= 0x9fa5;
        }
    }
}
