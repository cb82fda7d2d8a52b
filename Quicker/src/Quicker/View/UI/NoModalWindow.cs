/*
 * Base window shown non-modally, whose caller can still wait for it to close and then read a bool?
 * result. Subclasses call SetResult to record success or failure, and ShowAndWaitClose returns
 * that value, or null if none was set.
 */
using Quicker.Utilities.UI;
using System;
using System.Windows;

namespace Quicker.View.UI
{
    /// <summary>
    /// 以非模态形式显示的窗口基类，需要获取窗口关闭的结果值时可以继承此基类。
    /// <para>如下代码</para>
    /// <para>var dialog = new TestWindow();</para>
    /// <para>var ret = dialog.ShowAndWaitClose();</para>
    /// <para>其中ret是一个bool?对象</para>
    /// </summary>
    public class NoModalWindow : Window
    {
        public bool? WindowResult { get; private set; } = null;

        public void SetResult(bool isSuccess)
        {
            WindowResult = isSuccess;
            // Before the window has loaded, the result is only stored and Close is not called.
            if (!IsLoaded)
                return;
            Close();
        }

        /// <summary>
        /// 通过此方法显示窗口并等待窗口关闭
        /// </summary>
        /// <param name="activate">是否设置窗口为活动</param>
        public bool? ShowAndWaitClose(bool activate)
        {
            this.ShowWindowAndWaitClose(activate);
            return WindowResult;
        }

        /// <summary>
        /// 为避免误用，直接调用此方法将报错
        /// </summary>
        public new bool ShowDialog()
        {
            throw new InvalidOperationException("非模态窗口，请勿调用此方法。");
        }
    }
}
