/*
 * Builds chain dimensions for the walls of each boundary group. Segments are grouped by wall,
 * facing and position. A crossing segment at each end of a group supplies an end reference. Faces
 * of the host wall and of optional obstacles that lie between the ends become inner references.
 * The merged, ordered offsets are turned into a dimension line set beside the segment.
 * BuildWallChains runs the grouping and the end search, and CreateChainDimension consumes the
 * SegmentGroup results it produces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;

namespace WallDimensioning
{
    // Chain dimensions of wall segments: the crossing walls at both ends are the end points, with references to wall faces / obstacles added in between.
    public static class ChainDimensionBuilder
    {
        // Groups by wall Id + normal + position, keeping the order of first appearance.
        public static List<List<BoundarySegmentInfo>> GroupWallsByLocation(List<BoundarySegmentInfo> segments)
        {
            var groupsByKey = new Dictionary<string, List<BoundarySegmentInfo>>();
            var keyOrder = new List<string>();

            foreach (BoundarySegmentInfo segment in segments)
            {
                // Only segments whose Kind is the default value take part in grouping; every other
                // kind is skipped and appears in no group.
                if (segment.Kind != default)
                    continue;

                // The key rounds the normal and the DotProductXY of the midpoint with the normal
                // to thousandths. For example, a normal of (0.7071, 0.7071) becomes 707:707 and a
                // value of 3.2504 becomes 3250, so collinear pieces of one wall facing the same
                // way share a key.
                string key = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                    ElementHelpers.GetIdValue(segment.Host.Id),
                    (int)Math.Round(segment.Normal.X * 1000),
                    (int)Math.Round(segment.Normal.Y * 1000),
                    (int)Math.Round(GeometryUtils.DotProductXY(segment.MidPoint, segment.Normal) * 1000));

                // keyOrder records each key the first time it is seen, so the groups come back in
                // input order rather than in dictionary order.
                if (!groupsByKey.ContainsKey(key))
                {
                    groupsByKey[key] = new List<BoundarySegmentInfo>();
                    keyOrder.Add(key);
                }

                groupsByKey[key].Add(segment);
            }

            var groups = new List<List<BoundarySegmentInfo>>();
            foreach (string key in keyOrder)
            {
                groups.Add(groupsByKey[key]);
            }

            return groups;
        }

        // At each end of the wall group finds the nearest perpendicular crossing wall and takes its face as the end reference.
        public static List<OffsetReference> FindNearestReferences(List<BoundarySegmentInfo> segments, List<BoundarySegmentInfo> group)
        {
            // The group must be non-empty. Its first segment fixes the direction, the normal and
            // the cross level that the whole group is measured against.
            BoundarySegmentInfo first = group[0];
            XYZ direction = first.Direction;
            XYZ normal = first.Normal;
            double level = GeometryUtils.DotProductXY(first.MidPoint, normal);

            double minimum = double.MaxValue;
            double maximum = double.MinValue;
            // minimum and maximum hold the extent of the group along its direction, taken over
            // both endpoints of every segment.
            foreach (BoundarySegmentInfo segment in group)
            {
                foreach (double value in new[] { GeometryUtils.DotProductXY(segment.StartPoint, direction), GeometryUtils.DotProductXY(segment.EndPoint, direction) })
                {
                    if (value < minimum)
                        minimum = value;
                    if (value > maximum)
                        maximum = value;
                }
            }

            double tolerance = UnitConverter.FromCentimeters(1);
            var members = new HashSet<BoundarySegmentInfo>(group);
            (double Position, BoundarySegmentInfo Segment)? before = null;
            (double Position, BoundarySegmentInfo Segment)? after = null;

            foreach (BoundarySegmentInfo other in segments)
            {
                // A candidate must be outside the group and have a normal parallel to the group's
                // direction (|dot| >= 0.999). In other words it is a crossing segment running
                // perpendicular to this wall.
                if (members.Contains(other) || Math.Abs(other.Normal.DotProduct(direction)) < 0.999)
                    continue;

                double startAcross = GeometryUtils.DotProductXY(other.StartPoint, normal);
                double endAcross = GeometryUtils.DotProductXY(other.EndPoint, normal);
                double low = Math.Min(startAcross, endAcross);
                double high = Math.Max(startAcross, endAcross);

                // The crossing segment must span the group's cross level, with 1 cm of slack at
                // each side. Otherwise it does not actually meet this line of wall.
                if (low - tolerance <= level && level <= high + tolerance)
                {
                    double position = GeometryUtils.DotProductXY(other.MidPoint, direction);

                    // before keeps the candidate at or below the start of the extent that has the
                    // largest position, which is the nearest one. after keeps the candidate at or
                    // above the end that has the smallest position. When the extent is shorter
                    // than 2 cm, a single candidate can satisfy both tests.
                    if (position <= minimum + tolerance)
                    {
                        if (!before.HasValue || position > before.Value.Position)
                            before = (position, other);
                    }

                    if (position >= maximum - tolerance)
                    {
                        if (!after.HasValue || position < after.Value.Position)
                            after = (position, other);
                    }
                }
            }

            var references = new List<OffsetReference>();
            foreach (var candidate in new[] { before, after })
            {
                // The result holds zero, one or two references, with before ahead of after. An end
                // whose face lookup returns null is simply dropped.
                if (!candidate.HasValue)
                    continue;

                BoundarySegmentInfo segment = candidate.Value.Segment;
                Reference reference = GeometryHelpers.FindFaceAlongCurve(segment.Host, segment.SegmentCurve, segment.Normal);
                if (reference != null)
                    references.Add(new OffsetReference(candidate.Value.Position, reference));
            }

            return references;
        }

        // Builds chain dimension data for boundary groups of at least 3 segments: at least one inner reference between the two end references.
        public static List<SegmentGroup> BuildWallChains(List<List<BoundarySegmentInfo>> boundaryGroups, double mergeTolerance, IList<Element> obstacles = null, double searchRange = 0)
        {
            var chains = new List<SegmentGroup>();

            foreach (List<BoundarySegmentInfo> boundary in boundaryGroups)
            {
                // Boundaries with fewer than three segments are skipped before any wall grouping
                // is done.
                if (boundary.Count < 3)
                    continue;

                foreach (List<BoundarySegmentInfo> wallGroup in GroupWallsByLocation(boundary))
                {
                    BoundarySegmentInfo first = wallGroup[0];
                    XYZ direction = first.Direction;

                    List<OffsetReference> ends = FindNearestReferences(boundary, wallGroup);
                    // Both end references are required. A group missing either end produces no
                    // chain.
                    if (ends.Count < 2)
                        continue;

                    // After sorting, low and high are the outer ends. Inner candidates must lie
                    // more than 5 cm inside both of them: with ends at 0 and 3, only offsets
                    // strictly between 0.05 and 2.95 are kept.
                    ends.Sort((left, right) => left.Offset.CompareTo(right.Offset));
                    double low = ends[0].Offset;
                    double high = ends[ends.Count - 1].Offset;
                    double inset = UnitConverter.FromCentimeters(5);

                    var candidates = new List<OffsetReference>(GeometryHelpers.FindVerticalFaces(first.Host, direction));
                    if (obstacles != null && obstacles.Count > 0)
                    {
                        candidates.AddRange(GeometryHelpers.CollectFaceHits(obstacles, direction, first.Normal, first.MidPoint, searchRange));
                    }

                    var inner = new List<OffsetReference>();
                    foreach (OffsetReference candidate in candidates)
                    {
                        if (low + inset < candidate.Offset && candidate.Offset < high - inset)
                            inner.Add(candidate);
                    }

                    // A chain that has no inner reference would only repeat the overall length, so
                    // the group is skipped.
                    if (inner.Count == 0)
                        continue;

                    var all = new List<OffsetReference>(ends);
                    all.AddRange(inner);
                    List<OffsetReference> merged = GeometryHelpers.RemoveNearDuplicates(all, mergeTolerance);

                    // Merging by mergeTolerance can fold an inner reference into an end. The count
                    // is therefore checked again, and a chain is kept only if at least three
                    // distinct references remain.
                    if (merged.Count >= 3)
                    {
                        chains.Add(new SegmentGroup
                        {
                            Segment = first,
                            Offsets = merged
                        });
                    }
                }
            }

            return chains;
        }

        // Creates the chain dimension along the wall segment's direction, the dimension line shifted by offset along the normal.
        public static (Dimension, string) CreateChainDimension(Document doc, View view, SegmentGroup group, DimensionType dimensionType, double elevation, double offset)
        {
            BoundarySegmentInfo segment = group.Segment;
            XYZ direction = segment.Direction;
            XYZ normal = segment.Normal;
            var referenceArray = new ReferenceArray();

            foreach (OffsetReference reference in group.Offsets)
            {
                referenceArray.Append(reference.Reference);
            }

            double margin = UnitConverter.FromCentimeters(20);
            // The first and last Offsets entries are taken as the extremes, and the line extends
            // 20 cm beyond each of them.
            double start = group.Offsets[0].Offset - margin;
            double end = group.Offsets[group.Offsets.Count - 1].Offset + margin;

            var basePoint = new XYZ(segment.MidPoint.X + normal.X * offset, segment.MidPoint.Y + normal.Y * offset, elevation);
            // The shifts move basePoint along the direction until its DotProductXY matches start
            // and end. For example, with a base at 10 along the direction and start at 3.8, the
            // shift is -6.2.
            double startShift = start - GeometryUtils.DotProductXY(basePoint, direction);
            double endShift = end - GeometryUtils.DotProductXY(basePoint, direction);

            var startPoint = new XYZ(basePoint.X + direction.X * startShift, basePoint.Y + direction.Y * startShift, elevation);
            var endPoint = new XYZ(basePoint.X + direction.X * endShift, basePoint.Y + direction.Y * endShift, elevation);

            return DimensionCreator.Create(doc, view, startPoint, endPoint, referenceArray, dimensionType);
        }
    }
}
