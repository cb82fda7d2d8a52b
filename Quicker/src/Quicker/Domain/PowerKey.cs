using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quicker.Common.QuickActions;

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
    /// One key combination of a leader key (or of the left button): the second key, an optional
    /// key held with it, the process it is bound to, and its action (ActionType, Data) and
    /// long-press action.
    /// </summary>
    public class PowerKeyActionItem : TempQuickActionItem
    {
        /// <summary>
        /// Virtual key code of a key held together with the second key; null for none.
        /// </summary>
        public int? AdornKey { get; set; }

        /// <summary>
        /// Virtual key code of the second key.
        /// </summary>
        public int? SecondaryKey { get; set; }

        /// <summary>
        /// The process the combination is bound to; empty for every process.
        /// </summary>
        public string BindingProcessName { get; set; }

        public string Group { get; set; }

        public bool IsDisabled { get; set; }

        public QuickActionType LongPressActionType { get; set; }

        public string LongPressData { get; set; }

        /// <summary>
        /// Text shown when the long-press action runs.
        /// </summary>
        public string LongPressNotification { get; set; }

        /// <summary>
        /// The long-press action as a quick action of its own, for the quick-action editor.
        /// </summary>
        public TempQuickActionItem CreateLongPressTempItem()
        {
            return new TempQuickActionItem { ActionType = LongPressActionType, Data = LongPressData };
        }
    }

    public static class PowerKeyActionItemExtensions
    {
        /// <summary>
        /// Deep copies of the items, so that edits of the copies leave the originals unchanged.
        /// </summary>
        public static List<PowerKeyActionItem> Clone(this IEnumerable<PowerKeyActionItem> items)
        {
            return items == null
                ? new List<PowerKeyActionItem>()
                : JsonConvert.DeserializeObject<List<PowerKeyActionItem>>(JsonConvert.SerializeObject(items));
        }
    }
}
