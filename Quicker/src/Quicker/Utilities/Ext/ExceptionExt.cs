using System;
using System.Text;

namespace Quicker.Utilities.Ext
{
    public static class ExceptionExt
    {
        /// <summary>
        /// The exception's message followed by the messages of its inner exceptions.
        /// </summary>
        public static string GetMessageWithInner(this Exception ex)
        {
            if (ex == null) return string.Empty;
            var sb = new StringBuilder(ex.Message);
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                sb.Append(" ---> ").Append(inner.Message);
            }
            return sb.ToString();
        }
    }
}
