/*
 * Extends a common operation item with score, visibility and secondary-title fields, and builds
 * one from an existing item by copying every readable property whose name also exists on the
 * result type.
 */
using System.Reflection;
using Quicker.Public.Entities;

namespace Quicker.Public.Searching
{
    public class CustomSearchResultItem : CommonOperationItem
    {
        public int Score { get; set; }

        public bool NoHide { get; set; }

        public string SecondaryTitle { get; set; }

        public static CustomSearchResultItem FromCommonOperationItem(CommonOperationItem commonOperationItem)
        {
            CustomSearchResultItem item = new CustomSearchResultItem();
            foreach (PropertyInfo propertyInfo in commonOperationItem.GetType().GetProperties())
            {
                // Matching uses names only, through the runtime types. Source properties with no
                // same-named property on the result type are skipped by the null-conditional call.
                item.GetType().GetProperty(propertyInfo.Name)?.SetValue(item ,propertyInfo.GetValue(commonOperationItem, null), null);
            }
            return item;
        }
    }
}
