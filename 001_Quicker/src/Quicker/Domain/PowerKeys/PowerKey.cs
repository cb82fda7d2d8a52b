using System;
using System.Collections.Generic;

namespace Quicker.Domain
{
    /// <summary>
    /// A leader key (virtual key code) and the key combinations that run actions after it.
    /// </summary>
    public class PowerKey
    {
        public Guid Id { get; set; }
        public int Key { get; set; }
        public bool IsEnabled { get; set; }
        public bool KeepOriginKeyFunc { get; set; }
        public List<PowerKeyActionItem> KeyActions { get; set; } = new List<PowerKeyActionItem>();
    }

    /// <summary>
    /// One key combination of a leader key; its members come with the power-key manager.
    /// </summary>
    public class PowerKeyActionItem
    {
    }
}
