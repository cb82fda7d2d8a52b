using System.Windows;
using System.Windows.Threading;

namespace Quicker.Utilities.UI
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window without making it modal and returns when it is closed; the UI keeps
        /// running meanwhile.
        /// </summary>
        public static void ShowWindowAndWaitClose(this Window window, bool activate)
        {
            var frame = new DispatcherFrame();
            window.Closed += (s, e) => frame.Continue = false;
            window.ShowActivated = activate;
            window.Show();
            if (activate)
            {
                window.Activate();
            }
            Dispatcher.PushFrame(frame);
        }
    }
}
