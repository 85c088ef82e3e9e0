using Autodesk.Revit.DB;

namespace WallDimensioning;

/// <summary>
/// Tells straight boundary curves and walls from curved ones.
/// </summary>
public static class BoundaryCurveReport
{
    public static bool IsLine(Curve curve)
    {
        return curve is Line;
    }

    /// <summary>
    /// Only walls can be curved walls; a wall without a location curve is not one.
    /// </summary>
    public static bool IsCurvedWall(Element element)
    {
        return element is Wall { Location: LocationCurve konum } && !IsLine(konum.Curve);
    }
}
