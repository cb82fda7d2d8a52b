namespace Quicker.Public.Enums
{
    /// <summary>
    /// 步骤分类
    /// </summary>
    public enum StepCategory
    {
        Other
    }
}
