/*
 * Simple container holding a list of custom search result items.
 */
using System.Collections.Generic;

namespace Quicker.Public.Searching
{
    public class CustomSearchResult
    {
        public IList<CustomSearchResultItem> Items { get; set; }
    }
}
