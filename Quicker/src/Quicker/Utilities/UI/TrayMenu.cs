using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quicker.Utilities.UI
{
    /// <summary>
    /// The app's tray icon with its menu; a double click runs the default entry.
    /// </summary>
    public sealed class TrayMenu : IDisposable
    {
        private readonly NotifyIcon _icon;
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();

        public TrayMenu(string text, Action onDoubleClick)
        {
            _icon = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                Text = text,
                ContextMenuStrip = _menu,
                Visible = true
            };
            _icon.DoubleClick += (s, e) => onDoubleClick();
        }

        public void Add(string text, Action onClick)
        {
            _menu.Items.Add(text, null, (s, e) => onClick());
        }

        public void Dispose()
        {
            _icon.Visible = false;
            _icon.Dispose();
            _menu.Dispose();
        }
    }
}
