/*
 * Shares the running WPF application's UI dispatcher, read again from Application.Current on each
 * access.
 */
using System.Windows;
using System.Windows.Threading;

namespace Quicker.Public
{
    /// <summary>
    /// 整个应用程序全局内共用值
    /// </summary>
    public static class Global
    {
        public static Dispatcher CurrentDispatcher => System.Windows.Application.Current.Dispatcher;
    }
}
