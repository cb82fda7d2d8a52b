/*
 * Returns RectInfo describing the element found at a given point.
 */
using System.Drawing;

namespace Quicker.ScreenSelectLib.RectDetect
{
	internal interface IRectDetector
	{
		RectInfo GetElementByLocation(Point point);
	}
}
