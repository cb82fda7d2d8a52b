/*
 * Message that carries the id of an updated common data item, passing the sender on to
 * TinyMessageBase.
 */
using Quicker.Utilities._3rd;

namespace Quicker.Domain.Messages
{
    /// <summary>
    /// 公共数据项更新时触发此消息
    /// </summary>
    class CommonDataUpdatedMessage:TinyMessageBase
    {
        public string DataItemId { get; set; }

        public CommonDataUpdatedMessage(object sender, string dataItemId) : base(sender)
        {
            DataItemId = dataItemId;
        }
    }

}
