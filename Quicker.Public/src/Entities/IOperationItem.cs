using System.Collections.Generic;

namespace Quicker.Public.Entities
{
    /// <summary>
    /// What <see cref="CommonOperationItem.CopyPropsTo"/> copies from one operation item to another.
    /// </summary>
    public interface IOperationItem
    {
        string Title { get; set; }
        string Description { get; set; }
        string Icon { get; set; }
        string SecondaryIcon { get; set; }
        string SpName { get; set; }
        string Data { get; set; }
        bool IsSeparator { get; set; }
        string Action { get; set; }
        string DataType { get; set; }
        string Operation { get; set; }
        string OriginText { get; set; }
        IDictionary<string, object> ExtraData { get; set; }
        IList<CommonOperationItem> Menu { get; set; }
    }
}
