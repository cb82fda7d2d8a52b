/*
 * Bundles the settings and API handle handed to a plugin's Init.
 */
using Quicker.Public.Interfaces;

namespace Quicker.Public.Searching
{
    public class SearchPluginInitContext
    {
        public SearchPluginSettings Settings { get; set; }

        public IQuickerApi Qk { get; set; }
    }
}
