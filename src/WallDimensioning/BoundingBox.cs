using Autodesk.Revit.DB;

namespace WallDimensioning;

/// <summary>
/// A vertical planar face's frame (normal, origin and horizontal axis) and its limits along the
/// axis and in Z. A plain mutable holder with no checks, so callers must set every field before
/// reading any of them.
/// </summary>
public sealed class BoundingBox
{
    public XYZ Normal;
    public XYZ Origin;
    public XYZ Axis;
    public double MinAlong;
    public double MaxAlong;
    public double MinZ;
    public double MaxZ;
}
