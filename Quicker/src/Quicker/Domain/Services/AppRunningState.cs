using Quicker.Settings.Code;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// Process-wide static state. LastSettingPage is nullable, so null means no page is recorded.
    /// </summary>
    public static class AppRunningState
    {
        /// <summary>
        /// 上次关闭时打开的设置页面
        /// </summary>
        public static SettingPageId? LastSettingPage { get; set; }
    }
}
