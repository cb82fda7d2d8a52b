namespace Quicker.Common.Entities
{
    /// <summary>
    /// Options of the context menu: its Ctrl+long-C trigger and the search addresses it offers
    /// for text and images.
    /// </summary>
    public class ContextMenuSettings
    {
        public bool EnableControlLongCTrigger { get; set; }
        public int TriggerIntervalMs { get; set; } = 500;
        public string TextSearchUrls { get; set; } = "";
        public string ImageSearchUrls { get; set; } = "";
    }
}
