/*
 * Groups three 3D points with per-axis scale and offset values, created only through the static
 * Create factory.
 */
using Drawing;
using System.Runtime.CompilerServices;

namespace Geometry;

internal class AffineTransform
{
    /// <summary>
    /// Being private, this forces outside code through Create; it stores the three points as given
    /// and leaves every scale and offset field at 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private AffineTransform(Point3 pointA, Point3 pointB, Point3 pointC)
    {
        this.PointA = pointA;
        this.PointB = pointB;
        this.PointC = pointC;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static AffineTransform Create(Point3 pointA, Point3 pointB, Point3 pointC)
    {
        return default(AffineTransform);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal int GetVertexCount()
    {
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static double ComputeLength(double value)
    {
        return 0;
    }

    internal Point3 PointA;

    internal Point3 PointB;

    internal Point3 PointC;

    internal double ScaleX;

    internal double ScaleY;

    internal double ScaleZ;

    internal double OffsetX;

    internal double OffsetY;

    internal double OffsetZ;
}
