using Autodesk.Revit.DB;

namespace WallDimensioning
{
    /// <summary>
    /// Holds a wall-aligned frame (origin, direction and normal) and the limits along, across and
    /// in Z as plain public fields.
    /// </summary>
    public sealed class BoundingBoxData
    {
        public XYZ Origin;
        public XYZ Direction;
        public XYZ Normal;
        public double MinAlong;
        public double MaxAlong;
        public double MinAcross;
        public double MaxAcross;
        public double MinZ;
        public double MaxZ;
    }
}
