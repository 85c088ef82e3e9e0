/*
 * Finds axis-aligned dimension lines for the walls and columns visible in a view.
 * CollectWallsForDimensioning picks the elements. BuildDimensionLines then takes candidate line
 * positions from parallel walls and room points, projects the element faces onto each one, and
 * keeps the position with the most references. It then filters out lines that are too short or
 * duplicated, and per axis it drops lines covered by a richer line. GetAxisSegments and
 * IsSegmentCovered break kept lines into adjacent-reference segments so that wall pairs can be
 * checked against them. CreateDimension places each line, optionally pushing it away from the
 * center of all elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace WallDimensioning
{
    // Finds and makes the axis-aligned dimension lines of walls / columns.
    public static class WallDimensionBuilder
    {
        // Collects the walls in this view that take part in dimensioning (leaving out curtain walls, the given type name prefix and non-straight walls), and the columns and structural columns.
        public static List<Element> CollectWallsForDimensioning(Document doc, View view, string excludedTypePrefix)
        {
            var elements = new List<Element>();

            foreach (Wall wall in new FilteredElementCollector(doc, view.Id).OfClass(typeof(Wall)).WhereElementIsNotElementType().Cast<Wall>())
            {
                // If the wall type cannot be read, the exception is ignored and the wall stays a
                // candidate instead of being dropped.
                try
                {
                    if (wall.WallType.Kind == WallKind.Curtain)
                        continue;
                }
                catch { }

                if (RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, wall), excludedTypePrefix))
                    continue;

                try
                {
                    // Only walls whose location curve is a straight Line are kept. A wall with no
                    // LocationCurve, or one whose curve cannot be read, is skipped.
                    if (!((wall.Location as LocationCurve)?.Curve is Line))
                        continue;
                }
                catch
                {
                    continue;
                }

                elements.Add(wall);
            }

            // Columns and structural columns are added with no shape or type filtering.
            foreach (var category in new[] { BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns })
            {
                elements.AddRange(ElementHelpers.GetElementsByCategoryInScope(doc, view.Id, category));
            }

            return elements;
        }

        // Gets the candidate positions of dimension lines: start points of walls parallel to the direction + room location points, duplicates within tolerance removed, in ascending order of position.
        private static List<AnchorPoint> CollectAnchorPoints(Document doc, View view, List<Element> elements, XYZ direction, XYZ perpendicular, double tolerance, double minWallLength)
        {
            var anchors = new List<AnchorPoint>();

            foreach (Element element in elements)
            {
                var wall = element as Wall;
                if (wall == null)
                    continue;

                try
                {
                    var line = (wall.Location as LocationCurve)?.Curve as Line;
                    if (line == null)
                        continue;
                    // Only walls running parallel to the dimension direction give anchors, because
                    // a line through their start point runs along them.
                    if (Math.Abs(line.Direction.DotProduct(direction)) < 0.999)
                        continue;
                    if (line.Length < minWallLength)
                        continue;

                    double halfWidth;
                    try
                    {
                        // The half-width is stored so that CreateDimension can later clear the
                        // wall face. It falls back to 0 when the wall type cannot be read.
                        halfWidth = wall.WallType.Width / 2;
                    }
                    catch
                    {
                        halfWidth = 0;
                    }

                    anchors.Add(new AnchorPoint
                    {
                        Position = GeometryUtils.DotProductXY(line.GetEndPoint(0), perpendicular),
                        IsRoom = false,
                        Offset = halfWidth
                    });
                }
                catch { }
            }

            foreach (Room room in ElementHelpers.GetElementsByCategoryInScope(doc, view.Id, BuiltInCategory.OST_Rooms).OfType<Room>())
            {
                try
                {
                    // Rooms with no area, or with no location point, give no anchor.
                    if (room.Area <= 0)
                        continue;

                    XYZ point = (room.Location as LocationPoint)?.Point;
                    if (point == null)
                        continue;

                    anchors.Add(new AnchorPoint
                    {
                        Position = GeometryUtils.DotProductXY(point, perpendicular),
                        IsRoom = true,
                        Offset = 0
                    });
                }
                catch { }
            }

            // Wall anchors sort ahead of room anchors, because false orders before true. In the
            // de-duplication below, a wall position therefore wins over a room point within
            // tolerance; for example, a wall at 4.00 suppresses a room at 4.05 when the tolerance
            // is 0.1.
            anchors.Sort((left, right) =>
            {
                int comparison = left.IsRoom.CompareTo(right.IsRoom);
                return comparison == 0 ? left.Position.CompareTo(right.Position) : comparison;
            });

            var distinct = new List<AnchorPoint>();
            foreach (var candidate in anchors)
            {
                // Each candidate is compared against every anchor already kept, so the cost grows
                // quadratically with the anchor count.
                if (!distinct.Any(existing => Math.Abs(candidate.Position - existing.Position) < tolerance))
                    distinct.Add(candidate);
            }

            distinct.Sort((left, right) => left.Position.CompareTo(right.Position));
            return distinct;
        }

        // Builds dimension lines along the X / Y directions: around a room location point, the position hitting the most faces within a number of steps is sought.
        public static List<LinearSpan> BuildDimensionLines(Document doc, View view, List<Element> elements, double searchRange, double mergeTolerance, double roomStep, int roomStepCount, double anchorTolerance, double minWallLength, int minReferenceCount, double minSpanRatio, double overlapTolerance)
        {
            var result = new List<LinearSpan>();
            var seenKeys = new HashSet<string>();

            // Each pass dimensions along one axis, and its lines are placed at positions measured
            // on the other axis.
            var axes = new[]
            {
                (Direction: new XYZ(1, 0, 0), Perpendicular: new XYZ(0, 1, 0)),
                (Direction: new XYZ(0, 1, 0), Perpendicular: new XYZ(1, 0, 0))
            };

            foreach (var axis in axes)
            {
                XYZ direction = axis.Direction;
                XYZ perpendicular = axis.Perpendicular;
                var lines = new List<LinearSpan>();

                double? minAlong = null;
                double? maxAlong = null;
                double? minAcross = null;
                double? maxAcross = null;

                foreach (Element element in elements)
                {
                    // These bounds are taken from all the elements. extentLength is the length
                    // along the axis, used for the span test, and center is the midpoint across
                    // the axis, used later to choose the direction of the outward shift.
                    BoundingBoxXYZ box = element.get_BoundingBox(null);
                    if (box == null)
                        continue;

                    foreach (XYZ corner in new[] { box.Min, box.Max })
                    {
                        double along = GeometryUtils.DotProductXY(corner, direction);
                        minAlong = minAlong.HasValue ? Math.Min(minAlong.Value, along) : along;
                        maxAlong = maxAlong.HasValue ? Math.Max(maxAlong.Value, along) : along;

                        double across = GeometryUtils.DotProductXY(corner, perpendicular);
                        minAcross = minAcross.HasValue ? Math.Min(minAcross.Value, across) : across;
                        maxAcross = maxAcross.HasValue ? Math.Max(maxAcross.Value, across) : across;
                    }
                }

                double extentLength = minAlong.HasValue ? maxAlong.Value - minAlong.Value : 0;
                double? center = minAcross.HasValue ? (minAcross.Value + maxAcross.Value) / 2 : (double?)null;

                foreach (AnchorPoint anchor in CollectAnchorPoints(doc, view, elements, direction, perpendicular, anchorTolerance, minWallLength))
                {
                    (double Position, List<OffsetReference> References)? best = null;

                    // Room points are only rough positions, so they are tried at every step from
                    // -roomStepCount to +roomStepCount. A count of 2 with a 0.5 step tries offsets
                    // of -1, -0.5, 0, 0.5 and 1. Wall anchors are tried only at their exact
                    // position.
                    var steps = anchor.IsRoom
                        ? Enumerable.Range(-roomStepCount, 2 * roomStepCount + 1)
                        : Enumerable.Repeat(0, 1);

                    foreach (int step in steps)
                    {
                        double position = anchor.Position + step * roomStep;

                        var hits = new List<OffsetReference>();
                        foreach (Element element in elements)
                        {
                            hits.AddRange(GeometryHelpers.FindFacesInBounds(element, direction, perpendicular, position, searchRange));
                        }

                        List<OffsetReference> merged = GeometryHelpers.RemoveNearDuplicates(hits, mergeTolerance);
                        // A position replaces best only if it has strictly more merged references.
                        // Ties therefore keep the earliest, most negative step.
                        if (!best.HasValue || merged.Count > best.Value.References.Count)
                            best = (position, merged);
                    }

                    if (!best.HasValue || best.Value.References.Count < minReferenceCount)
                        continue;

                    List<OffsetReference> references = best.Value.References;
                    // span is measured from the first to the last merged reference, so it depends
                    // on the order RemoveNearDuplicates returns.
                    double span = Math.Abs(references[references.Count - 1].Offset - references[0].Offset);

                    bool touchesStructure = false;
                    foreach (OffsetReference reference in references)
                    {
                        Element referenced;
                        try
                        {
                            // A reference whose element cannot be fetched is skipped. It neither
                            // proves nor rules out contact with a wall or column.
                            referenced = doc.GetElement(reference.Reference.ElementId);
                        }
                        catch
                        {
                            continue;
                        }

                        if (RoomBoundaryReader.IsWallOrColumn(referenced))
                        {
                            touchesStructure = true;
                            break;
                        }
                    }

                    // A dimension line that touches no wall or column and spans too short is not kept
                    if (!touchesStructure && extentLength > 0 && span < extentLength * minSpanRatio)
                        continue;

                    // The key combines the axis (10 for X, 0 for Y) with the element ids and the
                    // rounded offsets. Two anchors that reach the same references therefore yield
                    // only one line.
                    string key = ((int)(direction.X * 10)).ToString() + "|" + string.Join(",", references.Select(r =>
                        string.Format(CultureInfo.InvariantCulture, "{0}:{1}", ElementHelpers.GetIdValue(r.Reference.ElementId), (int)Math.Round(r.Offset * 1000))));

                    if (seenKeys.Add(key))
                    {
                        // Position holds the line position, AnchorOffset holds the anchor
                        // half-width, and Center holds the across-axis center of all elements.
                        lines.Add(new LinearSpan
                        {
                            Direction = direction,
                            Perpendicular = perpendicular,
                            Position = best.Value.Position,
                            References = references,
                            AnchorOffset = anchor.Offset,
                            Center = center
                        });
                    }
                }

                // Overlap removal runs separately for each axis, so X lines never suppress Y
                // lines.
                result.AddRange(RemoveOverlappingDimensions(lines, overlapTolerance));
            }

            return result;
        }

        // Removes the dimension lines whose references are all covered by another (with more references, a longer span) dimension line.
        public static List<LinearSpan> RemoveOverlappingDimensions(List<LinearSpan> spans, double tolerance)
        {
            var kept = new List<LinearSpan>();
            if (spans == null || spans.Count == 0)
                return kept;

            // Spans with the most references come first, and ties go to the longer span. Every
            // span is assumed to have at least one reference.
            var ordered = spans
                .OrderByDescending(s => s.References.Count)
                .ThenByDescending(s => Math.Abs(s.References[s.References.Count - 1].Offset - s.References[0].Offset))
                .ToList();

            foreach (LinearSpan span in ordered)
            {
                List<double> offsets = span.References.Select(r => r.Offset).ToList();
                bool covered = false;

                foreach (LinearSpan existing in kept)
                {
                    List<double> existingOffsets = existing.References.Select(r => r.Offset).ToList();
                    // A span is dropped when each of its offsets lies within tolerance of some
                    // offset of an already kept span. Only offsets are compared, so a parallel
                    // line at another position with matching offsets also counts as covering.
                    if (offsets.All(offset => existingOffsets.Any(other => Math.Abs(offset - other) <= tolerance)))
                    {
                        covered = true;
                        break;
                    }
                }

                if (!covered)
                    kept.Add(span);
            }

            return kept;
        }

        // Splits each dimension line into the segments between adjacent references.
        public static List<AxisSegment> GetAxisSegments(List<LinearSpan> spans)
        {
            var segments = new List<AxisSegment>();

            foreach (LinearSpan span in spans)
            {
                // Orientation 0 marks lines along X and 1 marks lines along Y.
                int orientation = Math.Abs(span.Direction.X) > 0.5 ? 0 : 1;
                // Adjacent references form the segments: offsets 0, 3 and 7 give 0–3 and 3–7. A
                // line with n references yields n−1 segments.
                for (int i = 0; i < span.References.Count - 1; i++)
                {
                    double first = span.References[i].Offset;
                    double second = span.References[i + 1].Offset;
                    segments.Add(new AxisSegment
                    {
                        Orientation = orientation,
                        Start = Math.Min(first, second),
                        End = Math.Max(first, second)
                    });
                }
            }

            return segments;
        }

        // Tells whether a wall segment pair is already dimensioned by some segment in the same direction.
        public static bool IsSegmentCovered(List<AxisSegment> segments, WallSegmentPair pair, double tolerance)
        {
            // A normal along X means the pair is spaced along X, so it is compared with
            // X-direction segments using the midpoints' X values.
            int orientation = Math.Abs(pair.First.Normal.X) > 0.5 ? 0 : 1;
            double first = orientation == 0 ? pair.First.MidPoint.X : pair.First.MidPoint.Y;
            double second = orientation == 0 ? pair.Second.MidPoint.X : pair.Second.MidPoint.Y;
            double low = Math.Min(first, second);
            double high = Math.Max(first, second);

            foreach (AxisSegment segment in segments)
            {
                // Both ends must match within tolerance. A pair that lies inside a longer segment
                // without matching its ends is not counted as covered.
                if (segment.Orientation == orientation && Math.Abs(segment.Start - low) <= tolerance && Math.Abs(segment.End - high) <= tolerance)
                    return true;
            }

            return false;
        }

        // Creates the dimension from the dimension line data; when offset > 0 it is shifted outward.
        public static (Dimension, string) CreateDimension(Document doc, View view, LinearSpan span, DimensionType dimensionType, double elevation, double offset)
        {
            XYZ direction = span.Direction;
            XYZ perpendicular = span.Perpendicular;
            List<OffsetReference> references = span.References;
            var referenceArray = new ReferenceArray();

            foreach (OffsetReference reference in references)
            {
                referenceArray.Append(reference.Reference);
            }

            double margin = UnitConverter.FromCentimeters(20);
            double start = references[0].Offset - margin;
            double end = references[references.Count - 1].Offset + margin;
            double linePosition = span.Position;

            if (offset > 0)
            {
                // The line moves away from the center of all the elements, by the anchor
                // half-width plus offset. For example, a line at 5 with center 8, half-width 0.1
                // and offset 1 moves to 3.9.
                double sign = span.Center.HasValue && span.Center.Value > linePosition ? -1 : 1;
                linePosition += sign * (span.AnchorOffset + offset);
            }

            // The axes are unit X and Y, so direction times the along value plus perpendicular
            // times the position gives the coordinates directly.
            var startPoint = new XYZ(direction.X * start + perpendicular.X * linePosition, direction.Y * start + perpendicular.Y * linePosition, elevation);
            var endPoint = new XYZ(direction.X * end + perpendicular.X * linePosition, direction.Y * end + perpendicular.Y * linePosition, elevation);

            return DimensionCreator.Create(doc, view, startPoint, endPoint, referenceArray, dimensionType);
        }

        /// <summary>
        /// Position is the anchor's location across the dimension axis, IsRoom marks a room point,
        /// and Offset is the wall half-width, which is 0 for rooms.
        /// </summary>
        private struct AnchorPoint
        {
            public double Position;
            public bool IsRoom;
            public double Offset;
        }

        /// <summary>
        /// Start is always less than or equal to End, measured along the axis given by Orientation.
        /// </summary>
        public struct AxisSegment
        {
            public int Orientation;
            public double Start;
            public double End;
        }
    }
}
