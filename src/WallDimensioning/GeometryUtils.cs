/*
 * Plan-geometry helpers for Revit elements, rooms and levels. GetSolids walks an element's
 * fine-detail geometry, descending into instances, and two methods build on it. GetPlanarFaceData
 * turns vertical planar faces into local frames with horizontal and vertical extents, which
 * ComputeFacePoint maps back to model points. GetWallLength measures a straight wall along its
 * line from its solids. The remaining methods find which side of a curve lies inside a room,
 * intersect lines in plan, compare bounding boxes and pick the level at or below a height;
 * failures in Revit calls become null, zero or empty results.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace WallDimensioning
{
    /// <summary>Geometri yardımcıları.</summary>
    public static class GeometryUtils
    {
        /// <summary>
        /// Returns the horizontal unit normal of curve that points into room, or null. It probes
        /// points beside the curve midpoint on both sides, 0.5 then 0.15 internal units away, and
        /// returns the first side that IsPointInRoom accepts. Example: a curve along +X has normal
        /// Z×X = +Y, so +Y is tried before −Y.
        /// </summary>
        public static XYZ FindInwardDirection(Room room, Curve curve)
        {
            XYZ midpoint;
            XYZ tangent;
            try
            {
                // The parameter 0.5 is normalized, so this is the middle of the curve whatever its
                // parameter range.
                midpoint = curve.Evaluate(0.5, true);
                try
                {
                    tangent = curve.ComputeDerivatives(0.5, true).BasisX.Normalize();
                }
                catch
                {
                    // If derivatives are unavailable, the chord from start to end stands in for
                    // the tangent; for a straight curve the two are the same.
                    tangent = curve.GetEndPoint(1).Subtract(curve.GetEndPoint(0)).Normalize();
                }
            }
            catch
            {
                return null;
            }
            XYZ normal = XYZ.BasisZ.CrossProduct(tangent);
            BoundingBoxXYZ box = room.get_BoundingBox(null);
            // Probes use the room box's mid height rather than the curve's Z. Without a box, they
            // sit one unit above the curve midpoint.
            double testZ = ((box != null) ? ((box.Min.Z + box.Max.Z) / 2.0) : (midpoint.Z + 1.0));
            // Both sides are tried at the farther distance first; the nearer distance is a second
            // try when neither far probe lands inside.
            double[] distances = new double[2] { 0.5, 0.15 };
            foreach (double distance in distances)
            {
                XYZ[] candidates = new XYZ[2] { normal, normal.Negate() };
                foreach (XYZ candidate in candidates)
                {
                    XYZ pnt = new XYZ(midpoint.X + candidate.X * distance, midpoint.Y + candidate.Y * distance, testZ);
                    try
                    {
                        if (room.IsPointInRoom(pnt))
                        {
                            return candidate;
                        }
                    }
                    catch
                    {
                        // An exception from the room test ends the search with null instead of
                        // trying the remaining probes.
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Intersects two lines in plan, ignoring the inputs' Z; the result takes point1's Z.
        /// Parallel or nearly parallel directions (cross value below 1e-9) give null. Example:
        /// point1 (0,0), direction1 (1,0), point2 (2,−1), direction2 (0,1) give cross 1 and t =
        /// (2·1 − (−1)·0)/1 = 2, so the result is (2,0).
        /// </summary>
        public static XYZ IntersectLines(XYZ point1, XYZ direction1, XYZ point2, XYZ direction2)
        {
            double cross = direction1.X * direction2.Y - direction1.Y * direction2.X;
            if (Math.Abs(cross) < 1E-09)
            {
                return null;
            }
            double dx = point2.X - point1.X;
            double dy = point2.Y - point1.Y;
            // t solves point1 + t·direction1 = point2 + s·direction2 in 2D by cross products,
            // measured in multiples of direction1's length.
            double t = (dx * direction2.Y - dy * direction2.X) / cross;
            return new XYZ(point1.X + t * direction1.X, point1.Y + t * direction1.Y, point1.Z);
        }

        /// <summary>
        /// A null level gives 0. If ProjectElevation throws, Elevation is used instead.
        /// </summary>
        public static double GetLevelElevation(Level level)
        {
            if (level == null)
            {
                return 0.0;
            }
            try
            {
                return level.ProjectElevation;
            }
            catch
            {
                return level.Elevation;
            }
        }

        /// <summary>
        /// Picks the highest level whose elevation is at most elevation + 0.01. If every level is
        /// above that, it returns the lowest level, and it returns null only when there are no
        /// levels. Example: with levels at 0, 10 and 20, elevation 15 gives 10, 9.995 gives 10
        /// thanks to the tolerance, and −5 gives 0.
        /// </summary>
        public static Level FindNearestLevel(Document doc, double elevation)
        {
            Level below = null;
            Level lowest = null;
            foreach (Level item in ElementHelpers.GetElementsOfType<Level>(doc))
            {
                double itemElevation = GetLevelElevation(item);
                if (lowest == null || itemElevation < GetLevelElevation(lowest))
                {
                    lowest = item;
                }
                if (itemElevation <= elevation + 0.01 && (below == null || itemElevation > GetLevelElevation(below)))
                {
                    below = item;
                }
            }
            return below ?? lowest;
        }

        /// <summary>
        /// A null element gives an empty list. If reading the geometry throws, the solids gathered
        /// before the failure are returned.
        /// </summary>
        public static List<Solid> GetSolids(Element element, bool computeReferences = false)
        {
            List<Solid> list = new List<Solid>();
            if (element == null)
            {
                return list;
            }
            try
            {
                Options options = new Options
                {
                    DetailLevel = ViewDetailLevel.Fine
                };
                // References are computed only on request, so callers needing Reference objects on
                // the returned faces and edges must pass true.
                if (computeReferences)
                    options.ComputeReferences = true;

                GeometryElement geometryElement = element.get_Geometry(options);
                if (geometryElement != null)
                {
                    CollectSolids(geometryElement, list);
                }
            }
            catch
            {
            }
            return list;
        }

        private static void CollectSolids(GeometryElement geometry, List<Solid> solids)
        {
            foreach (GeometryObject item in geometry)
            {
                Solid solid = item as Solid;
                if (solid != null)
                {
                    // Solids with volume at or below 1e-9 are skipped. A solid is never searched
                    // further.
                    if (solid.Volume > 1E-09)
                    {
                        solids.Add(solid);
                    }
                    continue;
                }
                GeometryInstance geometryInstance = item as GeometryInstance;
                if (geometryInstance != null)
                {
                    // Instance geometry is searched recursively, so solids in nested instances are
                    // collected too.
                    GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
                    if (instanceGeometry != null)
                    {
                        CollectSolids(instanceGeometry, solids);
                    }
                }
            }
        }

        /// <summary>
        /// Describes each vertical planar face of the element's solids as a local frame. Normal and
        /// Origin come from the face, Axis is the horizontal direction along it, MinAlong/MaxAlong
        /// is the extent along Axis from Origin, and MinZ/MaxZ is the vertical extent. Faces that
        /// are non-planar, tilted, narrower than 1 cm or unreadable are left out.
        /// </summary>
        public static List<BoundingBox> GetPlanarFaceData(Element element)
        {
            List<BoundingBox> list = new List<BoundingBox>();
            foreach (Solid item in GetSolids(element, false))
            {
                FaceArray faces;
                try
                {
                    faces = item.Faces;
                }
                catch
                {
                    continue;
                }
                foreach (Face face in faces)
                {
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace == null)
                    {
                        continue;
                    }
                    XYZ normal;
                    try
                    {
                        normal = planarFace.FaceNormal;
                    }
                    catch
                    {
                        continue;
                    }
                    // Faces whose normal has a vertical component above 0.05, a tilt of roughly 3
                    // degrees, are not treated as vertical.
                    if (Math.Abs(normal.Z) > 0.05)
                    {
                        continue;
                    }
                    XYZ axis;
                    XYZ origin;
                    try
                    {
                        // For a face with normal +X, Axis is Z×X = +Y, so positions along that
                        // face are measured in Y.
                        axis = XYZ.BasisZ.CrossProduct(normal).Normalize();
                        origin = planarFace.Origin;
                    }
                    catch
                    {
                        continue;
                    }
                    double? minU = null;
                    double? maxU = null;
                    double? minZ = null;
                    double? maxZ = null;
                    try
                    {
                        foreach (EdgeArray edgeLoop in planarFace.EdgeLoops)
                        {
                            foreach (Edge edge in edgeLoop)
                            {
                                foreach (XYZ point in edge.Tessellate())
                                {
                                    // Tessellated edge points are projected onto Axis relative to
                                    // Origin. Their minimum and maximum give the face width, and
                                    // their Z values give its height range.
                                    double u = point.Subtract(origin).DotProduct(axis);
                                    minU = ((!minU.HasValue) ? u : Math.Min(minU.Value, u));
                                    maxU = ((!maxU.HasValue) ? u : Math.Max(maxU.Value, u));
                                    minZ = ((!minZ.HasValue) ? point.Z : Math.Min(minZ.Value, point.Z));
                                    maxZ = ((!maxZ.HasValue) ? point.Z : Math.Max(maxZ.Value, point.Z));
                                }
                            }
                        }
                    }
                    catch
                    {
                        continue;
                    }
                    // Faces with a projected width under 1 cm are dropped.
                    if (!minU.HasValue || maxU.Value - minU.Value < UnitConverter.FromCentimeters(1.0))
                    {
                        continue;
                    }
                    list.Add(new BoundingBox
                    {
                        Normal = normal,
                        Origin = origin,
                        Axis = axis,
                        MinAlong = minU.Value,
                        MaxAlong = maxU.Value,
                        MinZ = minZ.Value,
                        MaxZ = maxZ.Value
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Maps face-local coordinates to a model point: move along Axis by along, off the face
        /// along Normal by offset, then replace Z with z. Example: Origin (0,0,0), Axis +Y, Normal
        /// +X, along 2 and offset 0.1 give (0.1, 2, z).
        /// </summary>
        public static XYZ ComputeFacePoint(BoundingBox face, double along, double offset, double z)
        {
            XYZ point = face.Origin.Add(face.Axis.Multiply(along)).Add(face.Normal.Multiply(offset));
            return new XYZ(point.X, point.Y, z);
        }

        /// <summary>
        /// Returns 0 for a wall without a location curve and the curve length for a non-straight
        /// wall. For a straight wall, it projects all solid edge points onto the line direction and
        /// returns their spread, so the result follows the built geometry rather than the location
        /// line. Example: a 10-unit location line whose solid extends 0.5 past each end gives 11.
        /// </summary>
        public static double GetWallLength(Wall wall)
        {
            Curve curve = (wall?.Location as LocationCurve)?.Curve;
            if (curve == null)
            {
                return 0.0;
            }
            if (!(curve is Line line))
            {
                return curve.Length;
            }
            XYZ direction = line.Direction;
            XYZ endPoint = line.GetEndPoint(0);
            double? min = null;
            double? max = null;
            foreach (Solid item in GetSolids(wall, false))
            {
                try
                {
                    foreach (Edge edge in item.Edges)
                    {
                        foreach (XYZ point in edge.Tessellate())
                        {
                            double projection = point.Subtract(endPoint).DotProduct(direction);
                            min = ((!min.HasValue) ? projection : Math.Min(min.Value, projection));
                            max = ((!max.HasValue) ? projection : Math.Max(max.Value, projection));
                        }
                    }
                }
                catch
                {
                }
            }
            // With no solid points, or a zero spread, the location curve length is used instead.
            if (!min.HasValue || max.Value - min.Value <= 0.0)
            {
                return curve.Length;
            }
            return max.Value - min.Value;
        }

        /// <summary>
        /// Compares only X and Y, allowing gaps up to tolerance (2.0 internal units by default). Z
        /// is ignored, and a null box gives false.
        /// </summary>
        public static bool BoundingBoxesOverlap(BoundingBoxXYZ first, BoundingBoxXYZ second, double tolerance = 2.0)
        {
            if (first == null || second == null)
            {
                return false;
            }
            if (first.Max.X < second.Min.X - tolerance || first.Min.X > second.Max.X + tolerance)
            {
                return false;
            }
            if (first.Max.Y < second.Min.Y - tolerance || first.Min.Y > second.Max.Y + tolerance)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the XY overlap area as a fraction of the first box's area, so swapping the
        /// arguments can change the result. Example: 0–2 by 0–2 against 1–3 by 1–3 overlaps 1×1,
        /// giving 1/4 = 0.25. Boxes that only touch or do not overlap, null boxes and a first box
        /// with no area give 0.
        /// </summary>
        public static double GetOverlapRatio(BoundingBoxXYZ first, BoundingBoxXYZ second)
        {
            if (first == null || second == null)
            {
                return 0.0;
            }
            double overlapX = Math.Min(first.Max.X, second.Max.X) - Math.Max(first.Min.X, second.Min.X);
            double overlapY = Math.Min(first.Max.Y, second.Max.Y) - Math.Max(first.Min.Y, second.Min.Y);
            if (overlapX <= 0.0 || overlapY <= 0.0)
            {
                return 0.0;
            }
            double area = (first.Max.X - first.Min.X) * (first.Max.Y - first.Min.Y);
            if (area <= 0.0)
            {
                return 0.0;
            }
            return overlapX * overlapY / area;
        }

        /// <summary>
        /// Uses only the horizontal components; Z is ignored.
        /// </summary>
        public static double DotProductXY(XYZ first, XYZ second)
        {
            return first.X * second.X + first.Y * second.Y;
        }
    }
}
