/*
 * Turns point-in-region tests into one-dimensional ranges and boundary positions. A caller
 * supplies a function that maps a parameter to a model point. SamplePredicateIntervals tests
 * evenly spaced parameters, groups runs of inside samples and sharpens each interior end by
 * bisection through RootFinder. The room-based variants wrap Room.IsPointInRoom so that any
 * exception reads as outside, and the band variants retry at a second depth when the first finds
 * nothing. Other helpers merge ranges, read a room's finish boundary segments and their element
 * ids, and format the room's number and name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace WallDimensioning;

public static partial class RoomSampling
{
    public delegate bool RoomPointTest(XYZ p);

    public static readonly double MinStep = UnitConverter.FromCentimeters(0.5);

    public static readonly double MaxGap = UnitConverter.FromCentimeters(1.2);

    /// <summary>
    /// An exception from IsPointInRoom becomes false, so a point that cannot be tested counts as
    /// outside.
    /// </summary>
    public static RoomPointTest CreateRoomPointTest(Room room)
    {
        return delegate (XYZ p)
        {
            try
            {
                return room.IsPointInRoom(p);
            }
            catch
            {
                return false;
            }
        };
    }

    private static double RefineRoomBoundary(Room room, Func<double, XYZ> pointAt, double from, double to, int iterations = 5)
    {
        return RoomSampling.RefineBoundary(RoomSampling.CreateRoomPointTest(room), pointAt, from, to, iterations);
    }

    public static List<Interval> SampleRoomIntervals(Room room, Func<double, XYZ> pointAt, double start, double end, double step)
    {
        return RoomSampling.SamplePredicateIntervals(RoomSampling.CreateRoomPointTest(room), pointAt, start, end, step);
    }

    /// <summary>
    /// Returns inside ranges in ascending order that do not overlap, each clipped to start and end.
    /// </summary>
    public static List<Interval> SamplePredicateIntervals(RoomPointTest test, Func<double, XYZ> pointAt, double start, double end, double step)
    {
        List<Interval> result = new List<Interval>();
        double length = end - start;
        // A non-positive length or step, or a null test, gives an empty list.
        if (length <= 0.0 || step <= 0.0 || test == null)
        {
            return result;
        }
        // At least two segments, so at least three samples. Spacing is length over the floored
        // count, so it is never below step: length 2.0 and step 0.8 give 2 segments of 1.0; length
        // 0.5 gives 2 segments of 0.25.
        int segments = Math.Max(2, (int)(length / step));
        double spacing = length / segments;
        bool[] inside = new bool[segments + 1];
        for (int i = 0; i <= segments; i++)
        {
            inside[i] = test(pointAt(start + i * spacing));
        }
        int index = 0;
        while (index <= segments)
        {
            if (!inside[index])
            {
                index++;
            }
            else
            {
                int last = index;
                while (last + 1 <= segments && inside[last + 1])
                {
                    last++;
                }
                double from = start + index * spacing;
                double to = start + last * spacing;
                // A run touching the first or last sample keeps start or end as its bound.
                // Interior ends are bisected between the last inside sample and its outside
                // neighbour, one spacing away.
                if (index > 0)
                {
                    from = RoomSampling.RefineBoundary(test, pointAt, from, from - spacing, 5);
                }
                if (last < segments)
                {
                    to = RoomSampling.RefineBoundary(test, pointAt, to, to + spacing, 5);
                }
                result.Add(new Interval(from, to));
                // Scanning resumes after the run; the next sample is outside or past the end.
                index = last + 1;
            }
        }
        return result;
    }

    public static List<Interval> SampleBandIntervals(RoomPointTest test, BoundingBox box, double depth, double height, double step = 0.5)
    {
        // Tries 5 cm beyond depth first and then 1 cm beyond, and returns the first result that is
        // not empty.
        foreach (double candidate in new double[]
        {
            depth + UnitConverter.FromCentimeters(5.0),
            depth + UnitConverter.FromCentimeters(1.0)
        })
        {
            // The sampled range is box.MinAlong to box.MaxAlong, and is empty when MinAlong is not below
            // MaxAlong.
            List<Interval> intervals = RoomSampling.SamplePredicateIntervals(test, (double p) => GeometryUtils.ComputeFacePoint(box, p, candidate, height), box.MinAlong, box.MaxAlong, step);
            if (intervals.Count > 0)
            {
                return intervals;
            }
        }
        return new List<Interval>();
    }

    /// <summary>
    /// Sorts a copy by Start, so the caller's list is left as it was. A range joins the current one
    /// when it starts within gap of its end: [0,1] and [1.005,2] with gap 0.01 give [0,2].
    /// Contained ranges are absorbed because End takes the larger value.
    /// </summary>
    public static List<Interval> MergeIntervals(List<Interval> intervals, double gap = 0.0)
    {
        List<Interval> result = new List<Interval>();
        if (intervals == null || intervals.Count == 0)
        {
            return result;
        }
        List<Interval> sorted = new List<Interval>(intervals);
        sorted.Sort((Interval a, Interval b) => a.Start.CompareTo(b.Start));
        Interval current = sorted[0];
        for (int i = 1; i < sorted.Count; i++)
        {
            Interval next = sorted[i];
            if (next.Start <= current.End + gap)
            {
                // Interval is a struct, so this changes only the local copy and not the sorted
                // list.
                current.End = Math.Max(current.End, next.End);
            }
            else
            {
                result.Add(current);
                current = next;
            }
        }
        result.Add(current);
        return result;
    }

    public static List<Interval> SampleRoomBand(Room room, BoundingBox box, double depth, double height, double step = 0.5)
    {
        foreach (double candidate in new double[]
        {
            depth + UnitConverter.FromCentimeters(5.0),
            depth + UnitConverter.FromCentimeters(1.0)
        })
        {
            List<Interval> intervals = RoomSampling.SampleRoomIntervals(room, (double p) => GeometryUtils.ComputeFacePoint(box, p, candidate, height), box.MinAlong, box.MaxAlong, step);
            if (intervals.Count > 0)
            {
                return intervals;
            }
        }
        return new List<Interval>();
    }

    /// <summary>
    /// Returns fallback for a null room or box, a zero direction, a non-positive step, or when
    /// neither depth finds an edge. Otherwise it keeps the offset furthest along the direction's
    /// sign: with results 2.0 and 2.3, direction -1 keeps 2.0 and direction +1 keeps 2.3.
    /// </summary>
    public static double FindBoundaryOffset(Room room, BoundingBox box, double alternateDepth, double height, double fallback, double direction, double step)
    {
        if (room == null || box == null || direction == 0.0 || step <= 0.0)
        {
            return fallback;
        }
        double[] depths = new double[]
        {
            0.0,
            alternateDepth
        };
        double best = fallback;
        bool found = false;
        foreach (double depth in depths)
        {
            double offset = RoomSampling.FindBoundaryOffsetAt(room, box, height, fallback, direction, step, depth);
            if (!double.IsNaN(offset))
            {
                if (!found || (offset - best) * direction > 0.0)
                {
                    best = offset;
                }
                found = true;
            }
        }
        if (!found)
        {
            return fallback;
        }
        return best;
    }

    /// <summary>
    /// Bisects between an inside and an outside position (RootFinder.Bisect) and returns the last
    /// position found inside.
    /// </summary>
    public static double RefineBoundary(RoomPointTest test, Func<double, XYZ> pointAt, double inside, double outside, int iterations = 5)
    {
        return Estimating.RootFinder.Bisect((double t) => test(pointAt(t)), inside, outside, iterations);
    }

    /// <summary>
    /// Searches along the face from fallback for the room's edge, depth off the face and at the
    /// given height (RootFinder.FindBoundary), no further than the face is long; NaN when the
    /// search starts outside and never reaches the room.
    /// </summary>
    private static double FindBoundaryOffsetAt(Room room, BoundingBox face, double height, double fallback, double direction, double step, double depth)
    {
        return Estimating.RootFinder.FindBoundary((double t) => RoomSampling.IsPointInRoom(room, GeometryUtils.ComputeFacePoint(face, t, depth, height)), fallback, direction, face.MaxAlong - face.MinAlong, step);
    }

    private static bool IsPointInRoom(Room room, XYZ point)
    {
        try
        {
            return room.IsPointInRoom(point);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Gathers the ids of elements along every boundary loop; the set drops repeats, and a room
    /// without readable boundaries gives an empty set.
    /// </summary>
    public static HashSet<long> CollectBoundaryIds(Document document, Room room)
    {
        HashSet<long> ids = new HashSet<long>();
        foreach (IList<BoundarySegment> loop in RoomSampling.GetBoundarySegments(room))
        {
            foreach (BoundarySegment boundarySegment in loop)
            {
                ids.Add(ElementHelpers.GetIdValue(boundarySegment.ElementId));
            }
        }
        return ids;
    }

    /// <summary>
    /// Uses the finish face as the boundary location. A null result or an exception both give an
    /// empty list, so callers can loop without checks.
    /// </summary>
    public static IList<IList<BoundarySegment>> GetBoundarySegments(Room room)
    {
        SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
        spatialElementBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
        try
        {
            IList<IList<BoundarySegment>> boundarySegments = room.GetBoundarySegments(spatialElementBoundaryOptions);
            if (boundarySegments == null)
            {
                return new List<IList<BoundarySegment>>();
            }
            return boundarySegments;
        }
        catch
        {
        }
        return new List<IList<BoundarySegment>>();
    }

    /// <summary>
    /// Joins number and name with a space and trims, so a missing part leaves just the other and
    /// both missing give an empty string.
    /// </summary>
    public static string GetRoomName(Room room)
    {
        string number = ElementHelpers.GetParameterString(room, BuiltInParameter.ROOM_NUMBER);
        if (number == null)
        {
            number = "";
        }
        string name = ElementHelpers.GetParameterString(room, BuiltInParameter.ROOM_NAME) ?? "";
        return (number + " " + name).Trim();
    }
}
