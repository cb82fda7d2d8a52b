/*
 * Binds a plugin to one trigger configuration: its condition, weight, trigger word and minimum
 * length.
 */
namespace Quicker.Public.Searching
{
    public class SearchPluginItem
    {
        public string Condition { get; set; } = string.Empty;
        public double Weight { get; set; } = 1;

        public string TriggerWord { get; set; }
        public bool IsGlobal { get; set; }
        public SearchPluginSettings Settings { get; set; }
        public SearchPlugin Plugin { get; set; }

        public int MinTriggerLength { get; set; }

        /// <summary>
        /// Throws if Plugin is null. An empty Condition yields the Id followed by a trailing
        /// underscore.
        /// </summary>
        public string PluginIdWithCondition => Plugin.Id + "_" + Condition;
    }
}
