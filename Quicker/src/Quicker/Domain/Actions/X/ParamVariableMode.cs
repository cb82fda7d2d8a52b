namespace Quicker.Domain.Actions.X
{
    /// <summary>
    /// How a step's input parameter takes its value.
    /// </summary>
    public enum ParamVariableMode
    {
        /// <summary>只能输入固定值</summary>
        Input,

        /// <summary>只能使用变量</summary>
        UseVar,

        /// <summary>固定值或变量</summary>
        Both
    }
}
