namespace Quicker.Public.Searching
{
    /// <summary>
    /// Result item of a custom action search: Operation picks one of the Operation* values and
    /// DataType one of the DataType_* values, both compared as plain strings. OperationText and
    /// DataType_Text share the value "text", so an Operation string and a DataType string can't be
    /// told apart by value alone. None of the properties are checked here, so any may be null.
    /// </summary>
    public class ActionCustomSearchResultItem
    {
        /// <summary>
        /// 运行它
        /// </summary>
        public const string OperationRun = "run";
        /// <summary>
        /// 直接输入文本
        /// </summary>
        public const string OperationText = "text";
        /// <summary>
        /// 粘贴到当前应用
        /// </summary>
        public const string OperationPaste = "paste";
        /// <summary>
        /// 复制到剪贴板
        /// </summary>
        /// <remarks>复制到剪贴板</remarks>
        public const string OperationCopy = "copy";
        /// <summary>
        /// 向当前应用发送按键
        /// </summary>
        public const string OperationSendKeys = "sendkeys";
        /// <summary>
        /// 回调
        /// </summary>
        public const string OperationCallback = "callback";

        /// <summary>
        /// 数据类型：文件
        /// </summary>
        public const string DataType_Path = "path";
        /// <summary>
        /// 数据类型：字符串
        /// </summary>
        public const string DataType_Text = "text";
        /// <summary>
        /// 操作
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 右键菜单
        /// </summary>
        public string Menu { get; set; }
    }
}
