using Autodesk.Revit.DB;

namespace WallDimensioning
{
    /// <summary>
    /// Holds box corners, an axis and per-axis limits as plain public fields.
    /// </summary>
    public sealed class BoundingBoxData
    {
        public XYZ MinCorner;
        public XYZ MaxCorner;
        public XYZ Axis;
        public double MinX;
        public double MinY;
        public double MinZ;
        public double MaxX;
        public double MaxY;
        public double MaxZ;
    }
}
