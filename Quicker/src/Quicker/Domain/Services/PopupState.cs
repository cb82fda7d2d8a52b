using System;

namespace Quicker.Domain.Services
{
    /// <summary>
    /// Whether the popup panel may open; paused, neither mouse nor keyboard opens it.
    /// </summary>
    public class PopupState
    {
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EnabledChanged;
    }
}
