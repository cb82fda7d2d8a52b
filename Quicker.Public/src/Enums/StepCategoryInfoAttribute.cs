namespace Quicker.Public.Enums;
using System;

/// <summary>
/// StepCategory 的扩展信息
/// </summary>
public class StepCategoryInfoAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="category">所属父分类</param>
        /// <param name="listOrder">在列表中的顺序</param>
        public StepCategoryInfoAttribute(StepCategory category, int listOrder)
        {
            // The parent category and list order are only stored here; the attribute does nothing
            // with them itself.
            ParentCategory = category;
            ListOrder = listOrder;
        }
        /// <summary>
        /// 在列表中的顺序
        /// </summary>
        public int ListOrder { get; set; }
        /// <summary>
        /// 所属父分类
        /// </summary>
        public StepCategory ParentCategory { get; set; }
    }
