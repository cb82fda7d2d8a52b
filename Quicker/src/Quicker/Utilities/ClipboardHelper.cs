using System;
using System.Threading;
using System.Windows.Forms;

namespace Quicker.Utilities
{
    /// <summary>
    /// Clipboard access from any thread: the clipboard needs an STA thread, so the work runs on
    /// one when the caller is not.
    /// </summary>
    public static class ClipboardHelper
    {
        public static void SetText(string text)
        {
            RunSta(() =>
            {
                if (string.IsNullOrEmpty(text)) Clipboard.Clear();
                else Clipboard.SetText(text);
                return true;
            });
        }

        /// <summary>
        /// The clipboard's text, or null when it holds none or cannot be read.
        /// </summary>
        public static string TryGetClipboardText()
        {
            try
            {
                return RunSta(() => Clipboard.ContainsText() ? Clipboard.GetText() : null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static T RunSta<T>(Func<T> func)
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) return func();
            T result = default(T);
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { result = func(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw error;
            return result;
        }
    }
}
