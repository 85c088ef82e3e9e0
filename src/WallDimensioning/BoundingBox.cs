using Autodesk.Revit.DB;

namespace WallDimensioning;

/// <summary>
/// A plain mutable holder with no checks, so callers must set every field before reading any of
/// them.
/// </summary>
public sealed class BoundingBox
{
    public XYZ MinCorner;
    public XYZ MaxCorner;
    public XYZ Origin;
    public double Width;
    public double Depth;
    public double Height;
    public double Rotation;
}
