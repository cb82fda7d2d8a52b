using Quicker.ScreenSelectLib.Processors;
using Quicker.ScreenSelectLib.Tools;
using System.Drawing;
using System.Windows.Forms;

namespace Quicker.ScreenSelectLib
{
	/// <summary>
	/// 区域高亮显示样式。
	/// </summary>
	public enum AreaHighlightMode
	{
		/// <summary>
		/// 简单遮罩。所有非高亮区域设置半透明的遮罩。
		/// </summary>
		Overlay = 0,
		Border = Overlay,
		/// <summary>
		/// 边缘扫描。当鼠标光标隐藏在运动的遮罩下时，有效地突出屏幕上当前鼠标位置的“上、下、左、右”信息。
		/// </summary>
		SpotLight
	}

	/// <summary>
	/// 截图工具功能
	/// </summary>
	public enum ScreenSelectType
	{
		/// <summary>
		/// 选取坐标
		/// </summary>
		Point = 0,
		/// <summary>
		/// 选取颜色
		/// </summary>
		Color,
		/// <summary>
		/// 选取控件
		/// </summary>
		Control,
		/// <summary>
		/// 选取窗口
		/// </summary>
		Window,
		/// <summary>
		/// 选取矩形
		/// </summary>
		Rectangle
	}

}
