namespace Drawing;

/// <summary>
/// A point in three dimensions, as AffineTransform takes them.
/// </summary>
internal struct Point3
{
    internal double X;

    internal double Y;

    internal double Z;
}
