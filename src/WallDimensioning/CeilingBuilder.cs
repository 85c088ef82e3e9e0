/*
 * Picks a ceiling height for a Revit room and builds floor elements at that height from the room's
 * boundary, and separately places walls spanning a clipped box height. FindCeilingHeight tries
 * height sources in a priority order and keeps the first one clearing a floor margin.
 * CreateCeilingFloors flattens and optionally offsets the boundary loops through GetRoomLoops,
 * then hosts them on the nearest level. When cutter solids are given, BuildCutProfiles extrudes a
 * slab, subtracts the cutters and reads the remaining faces back as one profile per piece. Each
 * created floor or wall is tagged with the caller's key through WallKeys.WriteWallKey.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning
{
    public static class CeilingBuilder
    {
        /// <summary>
        /// Any value not listed, including Bbox, gets the room-top label.
        /// </summary>
        public static string GetSourceLabel(TavanKotKaynagi source)
        {
            switch (source)
            {
                case TavanKotKaynagi.Ceiling:
                    return Dil.S("TavanKot_Ceiling");
                case TavanKotKaynagi.Doseme:
                    return Dil.S("TavanKot_Doseme");
                case TavanKotKaynagi.Duvar:
                    return Dil.S("TavanKot_Duvar");
                case TavanKotKaynagi.Kat:
                    return Dil.S("TavanKot_Kat");
                default:
                    return Dil.S("TavanKot_OdaUstSiniri");
            }
        }

        /// <summary>
        /// Tries each source in order and returns the first height strictly above the room's
        /// bounding-box bottom plus 30 cm, together with that source. If none qualifies, it returns
        /// the box top labelled Bbox. It returns a null height only when the room has no bounding
        /// box. For example, with the room box bottom at 0, a ceiling whose bottom is at 25 cm is
        /// rejected and the next source is tried.
        /// </summary>
        public static (double? Kot, TavanKotKaynagi Kaynak) FindCeilingHeight(Document doc, Room room, string excludedTypePrefix, TavanKotKaynagi[] order)
        {
            BoundingBoxXYZ roomBox = room.get_BoundingBox(null);
            if (roomBox == null)
                return (null, TavanKotKaynagi.Bbox);

            // A null or empty order falls back to trying every source, ending with Bbox.
            if (order == null || order.Length == 0)
            {
                order = new[]
                {
                    TavanKotKaynagi.Ceiling,
                    TavanKotKaynagi.Doseme,
                    TavanKotKaynagi.Duvar,
                    TavanKotKaynagi.Kat,
                    TavanKotKaynagi.Bbox
                };
            }

            double minimumHeight = roomBox.Min.Z + UnitConverter.FromCentimeters(30d);
            foreach (TavanKotKaynagi source in order)
            {
                double? height = null;
                switch (source)
                {
                    case TavanKotKaynagi.Ceiling:
                        height = FindLowestBottomAbove(doc, roomBox, minimumHeight, excludedTypePrefix, BuiltInCategory.OST_Ceilings, null, 0.3);
                        break;
                    case TavanKotKaynagi.Doseme:
                        height = FindLowestBottomAbove(doc, roomBox, minimumHeight, excludedTypePrefix, null, typeof(Floor), 0.3);
                        break;
                    case TavanKotKaynagi.Duvar:
                        height = FindDominantWallTop(doc, room, excludedTypePrefix);
                        break;
                    case TavanKotKaynagi.Kat:
                        height = FindNextLevelElevation(doc, room);
                        break;
                    case TavanKotKaynagi.Bbox:
                        height = roomBox.Max.Z;
                        break;
                }

                // A listed Bbox source can still fail this test when the box top is within 30 cm
                // of its bottom. The method then ends at the final return, which gives the same
                // box top anyway.
                if (height.HasValue && height.Value > minimumHeight)
                    return (height.Value, source);
            }

            return (roomBox.Max.Z, TavanKotKaynagi.Bbox);
        }

        /// <summary>
        /// Returns the lowest bounding-box bottom among candidate elements or null when none pass.
        /// It collects by class when elementClass is set; otherwise it collects by category, which
        /// must then be non-null. A candidate is skipped when its type name starts with the
        /// excluded prefix, it has no box, its bottom lies below minimumHeight, or its overlap
        /// ratio with the room box is under minimumOverlap.
        /// </summary>
        private static double? FindLowestBottomAbove(Document doc, BoundingBoxXYZ roomBox, double minimumHeight, string excludedTypePrefix, BuiltInCategory? category, System.Type elementClass, double minimumOverlap = 0.3)
        {
            IEnumerable<Element> candidates;
            if (elementClass != null)
                candidates = new FilteredElementCollector(doc).OfClass(elementClass);
            else
                candidates = new FilteredElementCollector(doc).OfCategory(category.Value).WhereElementIsNotElementType();

            double? lowest = null;
            foreach (Element element in candidates)
            {
                if (RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, element), excludedTypePrefix))
                    continue;

                BoundingBoxXYZ box = element.get_BoundingBox(null);
                if (box == null || box.Min.Z < minimumHeight)
                    continue;
                if (GeometryUtils.GetOverlapRatio(roomBox, box) < minimumOverlap)
                    continue;

                if (!lowest.HasValue || box.Min.Z < lowest.Value)
                    lowest = box.Min.Z;
            }
            return lowest;
        }

        /// <summary>
        /// Builds a histogram of boundary wall tops rounded to whole centimetres and returns the
        /// most frequent one. Ties go to the higher top, so dictionary order does not matter. For
        /// example, tops 280, 280 and 300 cm give 280 cm, while 280 and 300 once each give 300 cm.
        /// A wall touching several boundary segments is counted once per segment.
        /// </summary>
        private static double? FindDominantWallTop(Document doc, Room room, string excludedTypePrefix)
        {
            var countsByCentimeter = new Dictionary<int, int>();
            foreach (IList<BoundarySegment> loop in RoomSampling.GetBoundarySegments(room))
            {
                foreach (BoundarySegment segment in loop)
                {
                    Wall wall = doc.GetElement(segment.ElementId) as Wall;
                    if (wall == null || RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, wall), excludedTypePrefix))
                        continue;

                    BoundingBoxXYZ box = wall.get_BoundingBox(null);
                    if (box == null)
                        continue;

                    // The conversion to metres, multiplication by 100 and rounding give integer
                    // centimetres, so 2.804 m becomes 280. The result is later converted back from
                    // this rounded value.
                    int topCentimeters = (int)Math.Round(UnitConverter.ToMeters(box.Max.Z) * 100d);
                    int count;
                    countsByCentimeter.TryGetValue(topCentimeters, out count);
                    countsByCentimeter[topCentimeters] = count + 1;
                }
            }

            if (countsByCentimeter.Count == 0)
                return null;

            // These start values let the first histogram entry always win the first comparison.
            int bestTop = int.MinValue;
            int bestCount = -1;
            foreach (KeyValuePair<int, int> pair in countsByCentimeter)
            {
                if (pair.Value > bestCount || pair.Value == bestCount && pair.Key > bestTop)
                {
                    bestTop = pair.Key;
                    bestCount = pair.Value;
                }
            }
            return UnitConverter.FromCentimeters(bestTop);
        }

        /// <summary>
        /// Returns the lowest level elevation more than 50 cm above the room's own level, or null
        /// if the room level is missing or no level is high enough. For example, with the room
        /// level at 0 m and levels at 0.3 m and 3 m, it returns 3 m.
        /// </summary>
        private static double? FindNextLevelElevation(Document doc, Room room)
        {
            Level roomLevel = doc.GetElement(room.LevelId) as Level;
            if (roomLevel == null)
                return null;

            double roomElevation = GeometryUtils.GetLevelElevation(roomLevel);
            double? next = null;
            foreach (Level level in ElementHelpers.GetElementsOfType<Level>(doc))
            {
                double elevation = GeometryUtils.GetLevelElevation(level);
                if (elevation <= roomElevation + UnitConverter.FromCentimeters(50d))
                    continue;
                if (!next.HasValue || elevation < next.Value)
                    next = elevation;
            }
            return next;
        }

        /// <summary>
        /// Turns each room boundary loop into a horizontal CurveLoop at the given elevation. Loops
        /// with fewer than three segments, or that fail to flatten, are dropped silently, so the
        /// list can be shorter than the boundary or empty.
        /// </summary>
        public static List<CurveLoop> GetRoomLoops(Room room, double elevation, double offset)
        {
            List<CurveLoop> result = new List<CurveLoop>();
            foreach (IList<BoundarySegment> segments in RoomSampling.GetBoundarySegments(room))
            {
                List<Curve> curves = new List<Curve>();
                foreach (BoundarySegment segment in segments)
                    curves.Add(segment.GetCurve());
                if (curves.Count < 3)
                    continue;

                CurveLoop flatLoop;
                try
                {
                    flatLoop = FlattenCurves(curves, elevation);
                }
                catch
                {
                    continue;
                }

                if (offset <= 0d)
                {
                    result.Add(flatLoop);
                    continue;
                }

                List<CurveLoop> offsetLoops = new List<CurveLoop>();
                // The side a positive CurveLoop offset moves to depends on the loop's orientation,
                // so both signs are tried. Any that throw are ignored.
                foreach (double sign in new double[] { 1d, -1d })
                {
                    try
                    {
                        offsetLoops.Add(CurveLoop.CreateViaOffset(flatLoop, offset * sign, XYZ.BasisZ));
                    }
                    catch
                    {
                    }
                }

                // When neither offset succeeds, the unoffset loop is kept so the boundary is not
                // lost.
                if (offsetLoops.Count == 0)
                {
                    result.Add(flatLoop);
                    continue;
                }

                // Keeps the offset result with the smaller total length, whatever the loop's
                // direction. For an outer loop this is normally the shrunken one.
                CurveLoop shortest = offsetLoops[0];
                double shortestLength = GetLoopLength(shortest);
                for (int i = 1; i < offsetLoops.Count; i++)
                {
                    double length = GetLoopLength(offsetLoops[i]);
                    if (length >= shortestLength)
                        continue;
                    shortest = offsetLoops[i];
                    shortestLength = length;
                }
                result.Add(shortest);
            }
            return result;
        }

        /// <summary>
        /// Replaces each curve with a straight line between its endpoints at the given height, so
        /// arcs become chords. A degenerate segment or a gap makes Line.CreateBound or Append
        /// throw, and the callers catch that and drop the loop.
        /// </summary>
        private static CurveLoop FlattenCurves(IEnumerable<Curve> curves, double elevation)
        {
            CurveLoop loop = new CurveLoop();
            foreach (Curve curve in curves)
            {
                XYZ start = curve.GetEndPoint(0);
                XYZ end = curve.GetEndPoint(1);
                loop.Append(Line.CreateBound(new XYZ(start.X, start.Y, elevation), new XYZ(end.X, end.Y, elevation)));
            }
            return loop;
        }

        /// <summary>
        /// A loop whose length cannot be read returns 1e9, so any measurable loop beats it as the
        /// shortest.
        /// </summary>
        private static double GetLoopLength(CurveLoop loop)
        {
            try
            {
                double length = 0d;
                foreach (Curve curve in loop)
                    length += curve.Length;
                return length;
            }
            catch
            {
                return 1e+09;
            }
        }

        /// <summary>
        /// Creates one or more floors for the room at the requested elevation and returns those
        /// that were created. Profiles are drawn at the elevation of the nearest level, and the
        /// height-above-level parameter then lifts each floor to the target. For example, a target
        /// of 2.8 m on a level at 3.0 m gives -0.2 m. Here thickness is used only to build the
        /// cutting slab.
        /// </summary>
        public static List<Floor> CreateCeilingFloors(Document doc, Room room, FloorType floorType, string key, double elevation, double offset, double thickness, IList<Solid> cutters = null, IList<string> warnings = null)
        {
            List<Floor> created = new List<Floor>();
            List<CurveLoop> roomLoops = GetRoomLoops(room, elevation, offset);
            if (roomLoops.Count == 0)
                return created;

            Level level = GeometryUtils.FindNearestLevel(doc, elevation);
            double levelElevation = GeometryUtils.GetLevelElevation(level);
            List<CurveLoop> levelLoops = FlattenLoops(roomLoops, levelElevation);
            if (levelLoops.Count == 0)
                return created;

            List<List<CurveLoop>> profiles = BuildCutProfiles(roomLoops, elevation, thickness, levelElevation, cutters, warnings);
            // A null result means no cutting applied, so all level loops go into a single floor
            // profile.
            if (profiles == null)
                profiles = new List<List<CurveLoop>>() { levelLoops };

            foreach (List<CurveLoop> profile in profiles)
            {
                Floor floor;
                try
                {
                    // A failing piece adds a warning when a list was given and is skipped, so the
                    // result may hold fewer floors than there are profiles.
                    floor = Floor.Create(doc, profile, floorType.Id, level.Id);
                }
                catch (Exception ex)
                {
                    if (warnings != null)
                        warnings.Add(Dil.F("Uyari_TavanParcasiUretilemedi", ex.Message));
                    continue;
                }

                ElementHelpers.SetDoubleParameter(floor, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, elevation - levelElevation);
                WallKeys.WriteWallKey(floor, key);
                created.Add(floor);
            }
            return created;
        }

        /// <summary>
        /// Returns profiles for the slab left after subtracting the cutters, or null so the caller
        /// uses the uncut loops. Null is returned when there are no cutters, when thickness is not
        /// positive, or when extrusion fails. It is also returned when the hit count is zero, the
        /// result is null, or no usable face loops remain. The slab spans from elevation minus
        /// thickness up to elevation.
        /// </summary>
        private static List<List<CurveLoop>> BuildCutProfiles(List<CurveLoop> loops, double elevation, double thickness, double levelElevation, IList<Solid> cutters, IList<string> warnings)
        {
            if (cutters == null || cutters.Count == 0)
                return null;
            if (thickness <= 0d)
                return null;

            double bottom = elevation - thickness;
            Solid slab, remaining;
            int hitCount;
            List<List<CurveLoop>> faceLoops, profiles;
            try
            {
                slab = GeometryCreationUtilities.CreateExtrusionGeometry(SolidOperations.OrientLoops(FlattenLoops(loops, bottom)), XYZ.BasisZ, thickness);
            }
            catch (Exception ex)
            {
                if (warnings != null)
                    warnings.Add(Dil.F("Uyari_TavanKatisiKurulamadi", ex.Message));
                return null;
            }

            remaining = SolidOperations.SubtractSolids(slab, cutters, out hitCount);
            if (hitCount == 0 || remaining == null)
                return null;

            // Loops are read from horizontal faces at the slab bottom, using a 0.2 cm tolerance.
            // Each face becomes its own profile, so a cut that splits the slab yields several
            // floors.
            faceLoops = SolidOperations.GetHorizontalFaceLoops(remaining, bottom, UnitConverter.FromCentimeters(0.2));
            if (faceLoops.Count == 0)
            {
                if (warnings != null)
                    warnings.Add(Dil.S("Uyari_TavanSinirOkunamadi"));
                return null;
            }

            profiles = new List<List<CurveLoop>>();
            foreach (List<CurveLoop> face in faceLoops)
            {
                var profile = new List<CurveLoop>();
                foreach (CurveLoop loop in face)
                {
                    // Rebuilt loops are placed at the level elevation, matching the uncut path
                    // before the height parameter is applied.
                    CurveLoop rebuilt = RebuildLoop(loop, levelElevation);
                    if (rebuilt != null)
                        profile.Add(rebuilt);
                }
                if (profile.Count > 0)
                    profiles.Add(SolidOperations.OrientLoops(profile));
            }

            if (profiles.Count <= 0)
                return null;
            return profiles;
        }

        /// <summary>
        /// Rebuilds a loop as straight lines through the start points of its curves, moved to the
        /// given height. Points within 1.5 mm of the previous kept point are dropped, and closing
        /// duplicates near the first point are trimmed. For example, A, a point 1 mm from A, B, C
        /// and a point near A reduce to A, B, C, which closes back to A. It returns null when fewer
        /// than three points remain or when creating the lines throws.
        /// </summary>
        private static CurveLoop RebuildLoop(CurveLoop loop, double elevation)
        {
            double tolerance = UnitConverter.FromMeters(0.0015);
            List<XYZ> points = new List<XYZ>();
            foreach (Curve curve in loop)
            {
                XYZ start = curve.GetEndPoint(0);
                XYZ point = new XYZ(start.X, start.Y, elevation);
                if (points.Count == 0 || points[points.Count - 1].DistanceTo(point) > tolerance)
                    points.Add(point);
            }

            while (points.Count > 2 && points[0].DistanceTo(points[points.Count - 1]) <= tolerance)
                points.RemoveAt(points.Count - 1);

            if (points.Count < 3)
                return null;

            try
            {
                CurveLoop rebuilt = new CurveLoop();
                for (int i = 0; i < points.Count; i++)
                    rebuilt.Append(Line.CreateBound(points[i], points[(i + 1) % points.Count]));
                return rebuilt;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Flattens every loop to one height, silently leaving out any loop whose curves cannot be
        /// rebuilt.
        /// </summary>
        private static List<CurveLoop> FlattenLoops(IEnumerable<CurveLoop> loops, double elevation)
        {
            List<CurveLoop> result = new List<CurveLoop>();
            foreach (CurveLoop loop in loops)
            {
                try
                {
                    List<Curve> curves = new List<Curve>();
                    foreach (Curve curve in loop)
                        curves.Add(curve);
                    result.Add(FlattenCurves(curves, elevation));
                }
                catch
                {
                }
            }
            return result;
        }
    }

    public static class WallCreator
    {
        /// <summary>
        /// Clips the box's vertical range to the optional bounds and returns null when less than 1
        /// cm of height remains. For example, a box from 0 to 3 m with maximumTop 2.8 m yields a
        /// 2.8 m wall. The wall is hosted on the level nearest its bottom, and its base offset is
        /// the bottom minus that level's elevation.
        /// </summary>
        public static Wall CreateWall(Document doc, BoundingBox box, double start, double end, double thickness, WallType wallType, string key, double? minimumBottom = null, double? maximumTop = null)
        {
            double bottom = minimumBottom.HasValue ? Math.Max(box.MinZ, minimumBottom.Value) : box.MinZ;
            double top = maximumTop.HasValue ? Math.Min(box.MaxZ, maximumTop.Value) : box.MaxZ;
            if (top - bottom < UnitConverter.FromCentimeters(1d))
                return null;

            Level level = GeometryUtils.FindNearestLevel(doc, bottom);
            // Both endpoints come from GeometryUtils.ComputeFacePoint at the clipped bottom
            // height, with half the wall thickness passed in.
            XYZ startPoint = GeometryUtils.ComputeFacePoint(box, start, thickness / 2d, bottom);
            XYZ endPoint = GeometryUtils.ComputeFacePoint(box, end, thickness / 2d, bottom);
            // The two false arguments create the wall unflipped and non-structural.
            Wall wall = Wall.Create(doc, Line.CreateBound(startPoint, endPoint), wallType.Id, level.Id, top - bottom, bottom - GeometryUtils.GetLevelElevation(level), false, false);
            // End joins are disallowed and the wall offset is cleared right after creation, before
            // the key is written.
            WallParameters.DisallowEndJoins(wall);
            WallParameters.ClearWallOffset(wall);
            WallKeys.WriteWallKey(wall, key);
            return wall;
        }
    }
}
