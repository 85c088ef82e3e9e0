/*
 * Builds a local frame around a straight, nearly horizontal line-based element and uses it to
 * probe a room and to place walls and floors. BuildWallFrame measures the element's solid edges
 * along the line direction, across its horizontal normal and in Z. PointOnFrame turns those frame
 * coordinates back into model points, and every other method here goes through it.
 * SampleSideIntervals and BuildHeightSamples ask RoomSampling which stretches of the frame lie
 * inside a room; BuildHeightSamples further splits them into rectangles whose across-bands stay
 * the same. CreateWall and CreateFloor place elements on frame coordinates, attach them to the
 * level nearest the frame's bottom and tag them with a key through WallKeys.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace WallDimensioning;

public static class LayoutBuilder
{
    /// <summary>
    /// Returns null when the element has no location curve, when the curve is not a Line, when the
    /// line slopes, or when no edge point could be read. Along and across values are measured from
    /// the line's first endpoint, so they can be negative where geometry reaches behind it.
    /// </summary>
    public static BoundingBoxData BuildWallFrame(Element element)
    {
        LocationCurve locationCurve = element?.Location as LocationCurve;
        if (locationCurve == null)
        {
            return null;
        }
        Line line = locationCurve.Curve as Line;
        if (line == null)
        {
            return null;
        }
        XYZ direction = line.Direction;
        // Direction is a unit vector, so a Z part above 0.05 rejects sloped lines while letting
        // nearly flat ones through.
        if (Math.Abs(direction.Z) > 0.05)
        {
            return null;
        }
        XYZ origin = line.GetEndPoint(0);
        // Z cross direction is the plan-view left-hand perpendicular: a direction of (1,0,0) gives
        // a normal of (0,1,0). Normalize is needed because any small Z in direction makes the
        // cross product shorter than one.
        XYZ normal = XYZ.BasisZ.CrossProduct(direction).Normalize();
        List<Solid> solids = GeometryUtils.GetSolids(element, false);
        double? minAlong = null;
        double? maxAlong = null;
        double? minAcross = null;
        double? maxAcross = null;
        double? minZ = null;
        double? maxZ = null;
        foreach (Solid solid in solids)
        {
            // A solid whose edges throw is skipped, but points already gathered from its earlier
            // edges still count.
            try
            {
                foreach (Edge edge in solid.Edges)
                {
                    // Tessellated points follow curved edges, so arcs contribute their bulge and
                    // not just their endpoints.
                    foreach (XYZ point in edge.Tessellate())
                    {
                        XYZ offset = point.Subtract(origin);
                        double along = offset.DotProduct(direction);
                        double across = offset.DotProduct(normal);
                        minAlong = minAlong.HasValue ? Math.Min(minAlong.Value, along) : along;
                        maxAlong = maxAlong.HasValue ? Math.Max(maxAlong.Value, along) : along;
                        minAcross = minAcross.HasValue ? Math.Min(minAcross.Value, across) : across;
                        maxAcross = maxAcross.HasValue ? Math.Max(maxAcross.Value, across) : across;
                        minZ = minZ.HasValue ? Math.Min(minZ.Value, point.Z) : point.Z;
                        maxZ = maxZ.HasValue ? Math.Max(maxZ.Value, point.Z) : point.Z;
                    }
                }
            }
            catch
            {
            }
        }
        // All six extremes are set together on the first point, so testing one is enough to know
        // none were found.
        if (minAlong == null)
        {
            return null;
        }
        return new BoundingBoxData
        {
            Origin = origin,
            Direction = direction,
            Normal = normal,
            MinAlong = minAlong.Value,
            MaxAlong = maxAlong.Value,
            MinAcross = minAcross.Value,
            MaxAcross = maxAcross.Value,
            MinZ = minZ.Value,
            MaxZ = maxZ.Value
        };
    }

    /// <summary>
    /// The height of origin plus the along offset is discarded and replaced by z. Example: origin
    /// (0,0,3), direction (1,0,0), normal (0,1,0), along 2, across -1 and z 5 give (2,-1,5).
    /// </summary>
    public static XYZ PointOnFrame(BoundingBoxData frame, double along, double across, double z)
    {
        XYZ point = frame.Origin.Add(frame.Direction.Multiply(along)).Add(frame.Normal.Multiply(across));
        return new XYZ(point.X, point.Y, z);
    }

    /// <summary>
    /// Samples one line on each side of the element, 1.5 clearances beyond its outer face: "arti"
    /// beyond MaxAcross and "eksi" below MinAcross. With MaxAcross 0.5 and clearance 0.2, the
    /// "arti" line runs at across 0.8. Each value is the list of along ranges found inside the
    /// room.
    /// </summary>
    public static Dictionary<string, List<Interval>> SampleSideIntervals(Room room, BoundingBoxData frame, double clearance, double step = 0.8)
    {
        // Samples 0.33 below the frame's bottom (a beam's underside, for RoomWallBuilder) so the
        // test point sits inside the room volume under it rather than on its bottom face.
        double sampleZ = frame.MinZ - 0.33;
        Dictionary<string, double> offsets = new Dictionary<string, double>();
        offsets.Add("arti", frame.MaxAcross + clearance * 1.5);
        offsets.Add("eksi", frame.MinAcross - clearance * 1.5);
        Dictionary<string, List<Interval>> result = new Dictionary<string, List<Interval>>();
        foreach (KeyValuePair<string, double> entry in offsets)
        {
            // SampleRoomIntervals runs the lambda before the loop moves on, so each key is sampled
            // at its own offset.
            result[entry.Key] = RoomSampling.SampleRoomIntervals(room, (double p) => LayoutBuilder.PointOnFrame(frame, p, entry.Value, sampleZ), frame.MinAlong, frame.MaxAlong, step);
        }
        return result;
    }

    /// <summary>
    /// Returns rectangles in frame coordinates as SpanBounds(alongStart, alongEnd, acrossStart,
    /// acrossEnd): one per inside band for each stretch of the element where the room's
    /// cross-section stays the same.
    /// </summary>
    public static List<SpanBounds> BuildHeightSamples(Room room, BoundingBoxData frame, double clearance, double step = 0.8, int rows = 8)
    {
        double sampleZ = frame.MinZ - 0.33;
        double low = frame.MinAcross - clearance;
        double high = frame.MaxAcross + clearance;
        List<Interval> samples = new List<Interval>();
        // The loop is inclusive, so both edges are sampled; with rows 8 the across lines sit at
        // 0/8 through 8/8 of the width from low to high.
        for (int i = 0; i <= rows; i++)
        {
            double across = low + (high - low) * (double)i / rows;
            samples.AddRange(RoomSampling.SampleRoomIntervals(room, (double p) => LayoutBuilder.PointOnFrame(frame, p, across, sampleZ), frame.MinAlong, frame.MaxAlong, step));
        }
        // Joining the ranges of all rows, with a 1 cm gap allowed, gives the along stretches where
        // the room appears at any across position.
        List<Interval> merged = RoomSampling.MergeIntervals(samples, UnitConverter.FromCentimeters(1.0));
        double tolerance = UnitConverter.FromCentimeters(2.0);
        double columnSpacing = UnitConverter.FromCentimeters(10.0);
        List<SpanBounds> spans = new List<SpanBounds>();
        foreach (Interval interval in merged)
        {
            double start = interval.Start;
            double end = interval.End;
            // Columns fall about every 10 cm and there are at least two, so both ends are sampled.
            // A 25 cm stretch gives (int)2.5 + 1 = 3 columns, spaced 12.5 cm apart at 0, 12.5 and
            // 25.
            int count = (int)((end - start) / columnSpacing) + 1;
            if (count < 2)
            {
                count = 2;
            }
            double spacing = (end - start) / (count - 1);
            List<(double, List<Interval>)> columns = new List<(double, List<Interval>)>();
            for (int j = 0; j < count; j++)
            {
                double along = start + spacing * j;
                // Each column is a cross-section: the across ranges inside the room at that along
                // position, sampled every 2 cm between low and high.
                columns.Add((along, RoomSampling.SampleRoomIntervals(room, (double p) => LayoutBuilder.PointOnFrame(frame, along, p, sampleZ), low, high, UnitConverter.FromCentimeters(2.0))));
            }
            List<(double, double, List<Interval>)> groups = new List<(double, double, List<Interval>)>();
            foreach ((double, List<Interval>) column in columns)
            {
                double position = column.Item1;
                List<Interval> intervals = column.Item2;
                // A group is (first along, last along, bands). A matching column only moves the
                // last along, so a group keeps the bands of its first column.
                if (groups.Count > 0 && LayoutBuilder.IntervalsMatch(groups[groups.Count - 1].Item3, intervals, tolerance))
                {
                    (double, double, List<Interval>) last = groups[groups.Count - 1];
                    // Tuples are value types, so the changed copy must be stored back on the next
                    // line or the change is lost.
                    last.Item2 = position;
                    groups[groups.Count - 1] = last;
                }
                else
                {
                    groups.Add((position, position, intervals));
                }
            }
            // Widens the groups so that together they cover the whole stretch. The first starts at
            // the stretch start, the last ends at its end, and neighbours meet halfway between
            // one's last column and the next one's first: columns 0 to 10 and 20 to 30 meet at 15.
            for (int k = 0; k < groups.Count; k++)
            {
                (double, double, List<Interval>) current = groups[k];
                if (k == 0)
                {
                    current.Item1 = start;
                }
                else
                {
                    (double, double, List<Interval>) previous = groups[k - 1];
                    double middle = (current.Item1 + previous.Item2) / 2.0;
                    current.Item1 = middle;
                    previous.Item2 = middle;
                    // The neighbour is a copy as well, so it is written back before the current
                    // group is.
                    groups[k - 1] = previous;
                }
                if (k == groups.Count - 1)
                {
                    current.Item2 = end;
                }
                groups[k] = current;
            }
            foreach ((double, double, List<Interval>) group in groups)
            {
                double groupStart = group.Item1;
                double groupEnd = group.Item2;
                List<Interval> groupIntervals = group.Item3;
                // Groups narrower than 1 cm are dropped. A group whose columns were fully outside
                // the room has no bands and adds nothing.
                if (groupEnd - groupStart >= UnitConverter.FromCentimeters(1.0))
                {
                    foreach (Interval band in groupIntervals)
                    {
                        spans.Add(new SpanBounds(groupStart, groupEnd, band.Start, band.End));
                    }
                }
            }
        }
        return spans;
    }

    /// <summary>
    /// Compares by index, which relies on both lists being in ascending order, as
    /// SampleRoomIntervals returns them. Lists of different length never match, and two empty lists
    /// do.
    /// </summary>
    private static bool IntervalsMatch(List<Interval> first, List<Interval> second, double tolerance)
    {
        if (first.Count != second.Count)
        {
            return false;
        }
        for (int i = 0; i < first.Count; i++)
        {
            if (Math.Abs(first[i].Start - second[i].Start) > tolerance || Math.Abs(first[i].End - second[i].End) > tolerance)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The wall line runs at across offset from along start to along end. Its base is baseDrop
    /// below the frame bottom and its top is at MaxZ. Example: MinZ 3, MaxZ 3.5, baseDrop 0.1 and a
    /// level at 0 give base 2.9, height 0.6 and a base offset of 2.9.
    /// </summary>
    public static Wall CreateWall(Document document, BoundingBoxData frame, double start, double end, double offset, WallType wallType, string key, double baseDrop = 0.0)
    {
        Level level = GeometryUtils.FindNearestLevel(document, frame.MinZ);
        double baseZ = frame.MinZ - baseDrop;
        double height = frame.MaxZ - baseZ;
        XYZ startPoint = LayoutBuilder.PointOnFrame(frame, start, offset, baseZ);
        XYZ endPoint = LayoutBuilder.PointOnFrame(frame, end, offset, baseZ);
        // The last two arguments of Wall.Create turn off flipping and the structural flag.
        Wall wall = Wall.Create(document, Line.CreateBound(startPoint, endPoint), wallType.Id, level.Id, height, baseZ - GeometryUtils.GetLevelElevation(level), false, false);
        WallParameters.ClearWallOffset(wall);
        WallKeys.WriteWallKey(wall, key);
        return wall;
    }

    /// <summary>
    /// Draws a rectangle from along start to end and from across low to high. A bound given more
    /// than 0.2 cm inside its default is pushed back out by 1.2 cm, so a bound 10 cm inside ends up
    /// 8.8 cm inside, while bounds at their defaults stay. Returns null when less than 1 cm of
    /// width remains.
    /// </summary>
    public static Floor CreateFloor(Document document, BoundingBoxData frame, double start, double end, double clearance, FloorType floorType, string key, double? lowerBound = null, double? upperBound = null)
    {
        double defaultLow = frame.MinAcross - clearance;
        double defaultHigh = frame.MaxAcross + clearance;
        double low = lowerBound ?? defaultLow;
        double high = upperBound ?? defaultHigh;
        double extension = UnitConverter.FromCentimeters(1.2);
        if (low > defaultLow + UnitConverter.FromCentimeters(0.2))
        {
            low -= extension;
        }
        if (high < defaultHigh - UnitConverter.FromCentimeters(0.2))
        {
            high += extension;
        }
        if (high - low < UnitConverter.FromCentimeters(1.0))
        {
            return null;
        }
        Level level = GeometryUtils.FindNearestLevel(document, frame.MinZ);
        double elevation = GeometryUtils.GetLevelElevation(level);
        XYZ[] corners = new XYZ[]
        {
            LayoutBuilder.PointOnFrame(frame, start, low, elevation),
            LayoutBuilder.PointOnFrame(frame, end, low, elevation),
            LayoutBuilder.PointOnFrame(frame, end, high, elevation),
            LayoutBuilder.PointOnFrame(frame, start, high, elevation)
        };
        CurveLoop curveLoop = new CurveLoop();
        // The index (i + 1) % 4 wraps from the last corner back to the first, which closes the
        // loop.
        for (int i = 0; i < 4; i++)
        {
            curveLoop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
        }
        Floor floor = Floor.Create(document, new List<CurveLoop>
        {
            curveLoop
        }, floorType.Id, level.Id);
        // The outline is drawn at level elevation, and this offset then lifts the floor from its
        // level to the frame's MinZ.
        ElementHelpers.SetDoubleParameter(floor, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, frame.MinZ - elevation);
        WallKeys.WriteWallKey(floor, key);
        return floor;
    }
}
