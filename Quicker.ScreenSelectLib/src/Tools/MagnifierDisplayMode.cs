using System.Drawing;

namespace Quicker.ScreenSelectLib.Tools
{
	/// <summary>
	/// 放大镜显示模式。
	/// </summary>
	public enum MagnifierDisplayMode
	{
		/// <summary>
		/// 不显示。
		/// </summary>
		None = 0,
		/// <summary>
		/// 放大显示鼠标周围的一片区域。
		/// </summary>
		Area,
		/// <summary>
		/// 放大显示鼠标下方目标点像素样式。
		/// </summary>
		Point
	}
}
