using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Quicker.Utilities;

namespace Quicker.Domain.Actions
{
    public static class ActionHelper
    {
        /// <summary>
        /// Sends text to the foreground window: by pasting it through the clipboard (optionally
        /// putting the old clipboard text back) or by typing it.
        /// </summary>
        public static void SendTextToWindow(string text, bool usePaste, bool restoreClipboard, int waitBeforeMs, int waitAfterMs)
        {
            if (usePaste)
            {
                var old = restoreClipboard ? ClipboardHelper.TryGetClipboardText() : null;
                ClipboardHelper.SetText(text);
                Thread.Sleep(waitBeforeMs);
                SendKeys.SendWait("^v");
                Thread.Sleep(waitAfterMs);
                if (restoreClipboard && old != null)
                {
                    ClipboardHelper.SetText(old);
                }
            }
            else
            {
                Thread.Sleep(waitBeforeMs);
                // SendKeys reads + ^ % ~ ( ) { } [ ] as commands; braced they are typed as text.
                SendKeys.SendWait(Regex.Replace(text ?? string.Empty, @"[+^%~(){}\[\]]", "{$0}"));
                Thread.Sleep(waitAfterMs);
            }
        }
    }
}
