/*
 * Builds plaster elements for a set of Revit rooms: walls along each room boundary, walls facing
 * free-standing columns, side and bottom plaster on crossing beams, ceiling floors, and end-cap
 * walls where a boundary wall ends without a join. Build drives everything, handling each room
 * once and in a fixed order, then running whole-model steps once every room is done. The per-room
 * steps share state through the fields: host walls found on boundaries feed the end caps, beam
 * parts registered as room cutters shape the ceilings and are left out of opening cutting, and
 * cached ceiling heights and beam frames avoid repeated work. Counts, warnings, notes and one
 * report row per room are collected for the caller to read after Build returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning
{
    /// <summary>
    /// Oda sınırları boyunca sıva duvarı, kolon yüzü duvarı, tavan ve uç kapağı üretir.
    /// </summary>
    public sealed class RoomWallBuilder
    {
        /// <summary>
        /// The document every element is created in; callers need an open transaction for Build to
        /// succeed.
        /// </summary>
        private readonly Document document;
        private readonly SivaAyarlari settings;
        /// <summary>
        /// Collects localized warning texts from every step; nothing is thrown to the caller for a
        /// single failed element.
        /// </summary>
        private readonly List<string> warnings = new List<string>();
        /// <summary>
        /// Every element Build creates, in creation order; the closing steps read walls and floors
        /// back out of this list.
        /// </summary>
        private readonly List<Element> createdElements = new List<Element>();
        /// <summary>
        /// Boundary walls seen across all rooms, keyed by id so a wall bordering two rooms is
        /// stored once; CreateEndCaps reads it after the room loop.
        /// </summary>
        private readonly Dictionary<long, Wall> hostWalls = new Dictionary<long, Wall>();
        /// <summary>
        /// Frame data per beam id, so a beam crossing several rooms is measured only once.
        /// </summary>
        private readonly Dictionary<long, BoundingBoxData> frameCache = new Dictionary<long, BoundingBoxData>();
        /// <summary>
        /// Ids of rooms already built; a room listed twice in the input is skipped the second time.
        /// </summary>
        private readonly HashSet<long> processedIds = new HashSet<long>();
        /// <summary>
        /// Ceiling height and its source per room id; an empty height is cached too, so a failed
        /// lookup is not repeated.
        /// </summary>
        private readonly Dictionary<long, (double? deger, TavanKotKaynagi kaynak)> ceilingHeightCache = new Dictionary<long, (double? deger, TavanKotKaynagi kaynak)>();
        /// <summary>
        /// Element ids already warned about for a curved boundary segment, so each such element
        /// gives a single warning.
        /// </summary>
        private readonly HashSet<long> curvedWarnedElements = new HashSet<long>();
        private readonly HashSet<long> reportedRooms = new HashSet<long>();

        /// <summary>
        /// Set at the start of Build and read by the beam, ceiling-cutter and opening steps; it
        /// stays null until Build runs.
        /// </summary>
        private List<Element> beamElements;
        private List<Element> columnCandidates;
        private int copiedOpenings;
        private int skippedOpenings;

        /// <summary>
        /// Curtain walls and steel members found on boundaries or among columns, plus rooms whose
        /// ceiling was skipped as curved; each set becomes one note at the end of Build.
        /// </summary>
        private readonly HashSet<long> curtainWallIds = new HashSet<long>();
        private readonly HashSet<long> steelMemberIds = new HashSet<long>();
        private readonly HashSet<long> curvedCeilingRooms = new HashSet<long>();
        private readonly List<string> notes = new List<string>();
        /// <summary>
        /// Beam plaster parts per room id; CollectCeilingCutters turns them into solids that cut
        /// that room's ceiling.
        /// </summary>
        private readonly Dictionary<long, List<Element>> roomCutters = new Dictionary<long, List<Element>>();
        private int heightSetCount;

        /// <summary>
        /// Ids of every room-cutter element, so CutOpenings can skip beam plaster walls.
        /// </summary>
        private readonly HashSet<long> roomCutterIds = new HashSet<long>();
        private int cutCount;
        private double cutArea;
        private int splitCeilingCount;

        /// <summary>
        /// One row per reported room: the name followed by five invariant-culture counts.
        /// </summary>
        private readonly List<string[]> roomRows = new List<string[]>();
        private int wallCount, columnCount, beamCount, ceilingCount, capCount;

        /// <summary>
        /// Only stores its inputs; no model work happens until Build is called.
        /// </summary>
        public RoomWallBuilder(Document document, SivaAyarlari settings)
        {
            this.document = document;
            this.settings = settings;
        }

        /// <summary>Üretilen sıva elemanları.</summary>
        public IReadOnlyList<Element> CreatedElements => createdElements;
        /// <summary>
        /// Read these after Build; they keep growing if Build is called again on the same instance.
        /// </summary>
        public IReadOnlyList<string> Warnings => warnings;
        public IReadOnlyList<string> Notes => notes;
        /// <summary>Mahal başına bir satır: mahal, duvar, atlanan kenar, kolon, kiriş ve tavan sıvası sayısı.</summary>
        public IReadOnlyList<string[]> RoomRows => roomRows;
        public int WallCount => wallCount;
        public int ColumnFaceCount => columnCount;
        public int BeamCount => beamCount;
        public int CeilingCount => ceilingCount;
        public int EndCapCount => capCount;
        public int CopiedOpenings => copiedOpenings;
        public int SkippedOpenings => skippedOpenings;
        public int HeightSetCount => heightSetCount;
        public int SplitCeilingCount => splitCeilingCount;
        public int CutCount => cutCount;
        /// <summary>Kiriş geçişlerinde açılan boşlukların alanı (iç birim).</summary>
        public double CutArea => cutArea;

        /// <summary>
        /// Mahallerin sıvasını üretir: her mahal bir kez (duvarlar, kolon yüzleri, kirişler, tavan ve
        /// rapor satırı), sonra tüm mahallerin duvarlarına göre uç kapakları, kiriş geçişi boşlukları,
        /// döşeme birleşimleri ve notlar.
        /// </summary>
        public void Build(IList<Room> rooms, WallType wallType, FloorType ceilingType, WallType beamType, FloorType beamBottomType)
        {
            // Beams and column candidates are gathered once per Build call and reused for every
            // room.
            beamElements = WallOpeningCutter.CollectBeams(document);
            columnCandidates = ElementHelpers.GetElementsByCategory(document, BuiltInCategory.OST_Columns)
                .Concat(ElementHelpers.GetElementsByCategory(document, BuiltInCategory.OST_StructuralColumns)).ToList();
            // Plaster thickness in internal units; for example, a 2 cm setting gives the boundary
            // walls an inward offset of 1 cm.
            double thickness = UnitConverter.FromCentimeters(settings.SivaKalinlikCm);
            foreach (Room room in rooms)
            {
                long roomId = ElementHelpers.GetIdValue(room.Id);
                // HashSet.Add returns false for an id already seen, which filters duplicate rooms
                // out of the input.
                if (!processedIds.Add(roomId))
                {
                    continue;
                }
                string roomName = RoomSampling.GetRoomName(room);
                // The ceiling height is only looked up here when walls are to be cut below the
                // ceiling; otherwise the walls keep the room height.
                double? ceilingHeight = settings.TavanAltindaKes ? GetCeilingHeight(room, roomName).deger : null;
                // A wall is centred on its location line, so the boundary walls are offset by half the
                // plaster thickness to bring their outer face onto the boundary; WallCreator halves
                // the column-face offset itself.
                var (walls, skipped) = CreateRoomWalls(room, wallType, thickness / 2.0, ceilingHeight, roomName);
                // The full thickness is passed here.
                int columns = CreateColumnFaceWalls(room, wallType, thickness);
                // Beam plaster must be created before the ceiling, because its parts are
                // registered as room cutters and CreateCeiling gathers them.
                int beams = CreateBeamPlaster(room, beamType, beamBottomType);
                // After the beam step, so that the beam plaster cuts the ceiling too.
                int ceilings = settings.TavanUret ? CreateCeiling(room, ceilingType, UnitConverter.FromCentimeters(settings.TavanKalinlikCm), roomName) : 0;
                wallCount += walls;
                columnCount += columns;
                beamCount += beams;
                ceilingCount += ceilings;
                // Reported-room ids are checked again on their own, so each room adds at most one
                // report row.
                if (reportedRooms.Add(roomId))
                {
                    // Row layout is name, created walls, skipped edges, column faces, beam parts,
                    // ceilings; for example "Hall", "4", "1", "2", "3", "1".
                    roomRows.Add(new[] { roomName }.Concat(new[] { walls, skipped, columns, beams, ceilings }.Select(v => v.ToString(CultureInfo.InvariantCulture))).ToArray());
                }
            }
            // End caps need the host walls gathered from all rooms, so they run after the loop.
            capCount = CreateEndCaps(rooms, wallType);
            // Openings are cut only after every wall exists, including the end caps.
            CutOpenings();
            // Every created wall is paired with every created floor (ceilings and beam bottoms),
            // so the cost grows with the product of the two counts.
            JoinWallsToFloors(createdElements.OfType<Wall>().ToList(), createdElements.OfType<Floor>().ToList());
            // Notes are added only for sets that are not empty, each listing at most twelve ids.
            if (curtainWallIds.Count > 0)
            {
                notes.Add(Dil.F("Atlandi_CamCephe", curtainWallIds.Count, FormatIdList(curtainWallIds.ToList())));
            }
            if (steelMemberIds.Count > 0)
            {
                notes.Add(Dil.F("Atlandi_CelikKolon", steelMemberIds.Count, FormatIdList(steelMemberIds.ToList())));
            }
            if (curvedCeilingRooms.Count > 0)
            {
                notes.Add(Dil.F("Egri_TavanRaporSatiri", curvedCeilingRooms.Count, FormatIdList(curvedCeilingRooms.ToList())));
            }
        }

        // Mahalin üstünden geçen kirişlerin yan ve alt sıvası. Her parça mahalin tavan kesicisidir.
        private int CreateBeamPlaster(Room room, WallType beamType, FloorType beamBottomType)
        {
            // A room without a bounding box gets no beam plaster.
            BoundingBoxXYZ roomBox = room.get_BoundingBox(null);
            if (roomBox == null)
            {
                return 0;
            }
            long roomId = ElementHelpers.GetIdValue(room.Id);
            double thickness = UnitConverter.FromCentimeters(settings.KirisKalinlikCm);
            int created = 0;
            foreach (Element beam in beamElements)
            {
                // A beam is handled only if its bounding box touches the room's, with no extra
                // tolerance.
                if (!GeometryUtils.BoundingBoxesOverlap(beam.get_BoundingBox(null), roomBox, 0.0))
                {
                    continue;
                }
                long beamId = ElementHelpers.GetIdValue(beam.Id);
                // A beam whose frame cannot be built is warned about and skipped; the null frame
                // is cached, so later rooms skip it as well.
                BoundingBoxData frame = GetFrame(beam);
                if (frame == null)
                {
                    warnings.Add(Dil.F("Uyari_KirisOkunamadi", beamId));
                    continue;
                }
                // The key combines the marker, room id and beam id, so every part of one beam in
                // one room carries the same key.
                string key = WallKeys.FormatBeamKey(settings.Marker, roomId, beamId);
                var parts = new List<Element>();
                // Side walls are centred half a thickness off the beam faces, from the beam bottom
                // to its top; the bottom runs under both of them.
                foreach (KeyValuePair<string, List<Interval>> side in LayoutBuilder.SampleSideIntervals(room, frame, thickness))
                {
                    // The side key "arti" puts the wall on the MaxAcross face and any other key
                    // puts it on the MinAcross face, each moved outward by half the thickness.
                    double across = side.Key == "arti" ? frame.MaxAcross + thickness / 2.0 : frame.MinAcross - thickness / 2.0;
                    // Intervals shorter than the sampling step are dropped; a failed side wall is
                    // warned about and the other intervals still go ahead.
                    foreach (Interval interval in side.Value.Where(i => !(i.Length < RoomSampling.MinStep)))
                    {
                        try
                        {
                            parts.Add(LayoutBuilder.CreateWall(document, frame, interval.Start, interval.End, across, beamType, key));
                        }
                        catch (Exception ex)
                        {
                            warnings.Add(Dil.F("Uyari_KirisYanUretilemedi", beamId, ex.Message));
                        }
                    }
                }
                // One bottom floor is made per span returned for this room and frame.
                foreach (SpanBounds span in LayoutBuilder.BuildHeightSamples(room, frame, thickness))
                {
                    try
                    {
                        // SpanBounds carries the across band of the bottom in BottomZ and TopZ.
                        parts.Add(LayoutBuilder.CreateFloor(document, frame, span.Start, span.End, thickness, beamBottomType, key, span.BottomZ, span.TopZ));
                    }
                    catch (Exception ex)
                    {
                        warnings.Add(Dil.F("Uyari_KirisAltUretilemedi", beamId, ex.Message));
                    }
                }
                // Null parts are left out; each remaining part is counted and added as a cutter
                // for this room.
                foreach (Element part in parts.Where(p => p != null))
                {
                    createdElements.Add(part);
                    AddRoomCutter(roomId, part);
                    created++;
                }
            }
            return created;
        }

        /// <summary>
        /// Lists at most the first twelve ids; for example, fifteen ids give the first twelve
        /// followed by " …".
        /// </summary>
        private static string FormatIdList(IList<long> ids)
        {
            IEnumerable<string> texts = ids.Take(12).Select(id => id.ToString(CultureInfo.InvariantCulture));
            string text = string.Join(", ", texts);
            if (ids.Count <= 12)
            {
                return text;
            }
            return text + " …";
        }

        // Kesilen (eğri) oda çizgisi atlandığında gösterilecek uyarı üretici.
        private bool IsStraightOrWarn(Element element, Curve curve, string roomName)
        {
            if (BoundaryCurveReport.IsLine(curve))
            {
                return true;
            }
            // A null element maps to -1, so all curved segments with no element share one warning.
            var elementId = element == null ? -1L : ElementHelpers.GetIdValue(element.Id);
            // The warning is issued only the first time an element id is seen, even if it bounds
            // several rooms.
            if (curvedWarnedElements.Add(elementId))
            {
                warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Egri_UyariOda"), roomName, elementId));
            }
            return false;
        }

        // Odanın sınır kenarları boyunca sıva duvarlarını üret. Dönüş:
        // Basarili = üretilen duvar sayısı, Atlandi = üretilemeyen kenar sayısı.
        private (int Basarili, int Atlandi) CreateRoomWalls(Room room, WallType wallType, double offset, double? ceilingHeight, string roomName)
        {
            // A room height of 1 cm or less is treated as unset and replaced by the configured
            // default.
            double height = ElementHelpers.GetParameterDouble(room, BuiltInParameter.ROOM_HEIGHT);
            if (height <= UnitConverter.FromCentimeters(1))
            {
                height = UnitConverter.FromCentimeters(settings.VarsayilanYukseklikCm);
            }
            // The room's lower offset becomes the base offset of each boundary wall.
            double baseOffset = ElementHelpers.GetParameterDouble(room, BuiltInParameter.ROOM_LOWER_OFFSET);
            int Basarili = 0, Atlandi = 0;

            foreach (IList<BoundarySegment> loop in RoomSampling.GetBoundarySegments(room))
            {
                // Each entry holds the source element, the boundary curve and the offset curve;
                // the offset curve stays null for segments that get no wall, which keeps indexes
                // in loop order for the corner step.
                var segments = new List<(Element, Curve, Curve)>();
                foreach (BoundarySegment segment in loop)
                {
                    Element source = document.GetElement(segment.ElementId);
                    Curve boundaryCurve = segment.GetCurve();
                    Curve offsetCurve = null;

                    // Curtain walls and steel members are recorded for the notes whether or not
                    // they pass the checks below.
                    if (ElementJoiner.IsCurtainWall(source))
                    {
                        curtainWallIds.Add(ElementHelpers.GetIdValue(source.Id));
                    }
                    else if (ElementJoiner.IsSteelStructuralMember(source))
                    {
                        steelMemberIds.Add(ElementHelpers.GetIdValue(source.Id));
                    }

                    // A segment gets an offset curve only if its element is a join candidate, it
                    // is at least the minimum segment length, and it is straight; the checks run
                    // in that order, so a curved segment is warned about only after the first two
                    // pass.
                    if (ElementJoiner.IsJoinCandidate(document, source, settings.TipOnEki) && boundaryCurve.Length >= UnitConverter.FromCentimeters(settings.MinSegmentCm) && IsStraightOrWarn(source, boundaryCurve, roomName))
                    {
                        if (source is Wall hostWall)
                        {
                            // Only accepted wall segments become end-cap hosts.
                            hostWalls[ElementHelpers.GetIdValue(hostWall.Id)] = hostWall;
                        }
                        // Without an inward direction the segment is kept with a null offset curve
                        // and later counted as skipped.
                        XYZ inward = GeometryUtils.FindInwardDirection(room, boundaryCurve);
                        if (inward != null)
                        {
                            offsetCurve = boundaryCurve.CreateTransformed(Transform.CreateTranslation(inward.Multiply(offset)));
                        }
                        else
                        {
                            warnings.Add(Dil.F("Uyari_IcYonBulunamadi", roomName));
                        }
                    }

                    segments.Add((source, boundaryCurve, offsetCurve));
                }

                // Ofset kenarların kesim noktaları
                int count = segments.Count;
                // corners[i] is the joint between segment i and the next one, wrapping from the
                // last segment to the first; it stays null when either offset curve is not a line.
                var corners = new XYZ[count];
                for (int i = 0; i < count; i++)
                {
                    Curve current = segments[i].Item3;
                    Curve next = segments[(i + 1) % count].Item3;
                    if (current is Line currentLine && next is Line nextLine)
                    {
                        XYZ currentEnd = currentLine.GetEndPoint(1);
                        XYZ nextStart = nextLine.GetEndPoint(0);
                        XYZ intersection = GeometryUtils.IntersectLines(currentEnd, currentLine.Direction, nextStart, nextLine.Direction);
                        // Intersections farther than 30 cm from either end point are rejected,
                        // which covers nearly parallel lines whose meeting point lies far away.
                        double tolerance = UnitConverter.FromCentimeters(30);
                        if (intersection != null && currentEnd.DistanceTo(intersection) < tolerance && nextStart.DistanceTo(intersection) < tolerance)
                        {
                            corners[i] = intersection;
                        }
                        else
                        {
                            // For example, ends at (0,0) and (0.1,0.2) give a corner at
                            // (0.05,0.1), at the current end's height.
                            corners[i] = new XYZ((currentEnd.X + nextStart.X) / 2.0, (currentEnd.Y + nextStart.Y) / 2.0, currentEnd.Z);
                        }
                    }
                }

                for (int i = 0; i < count; i++)
                {
                    var (source, boundaryCurve, offsetCurve) = segments[i];
                    // Segments without an offset curve are counted as skipped and never create a
                    // wall.
                    if (offsetCurve == null)
                    {
                        Atlandi++;
                        continue;
                    }

                    Curve wallCurve = offsetCurve;
                    if (offsetCurve is Line offsetLine)
                    {
                        // The wall runs from the previous joint to this one; a missing joint falls
                        // back to the offset line's own end point.
                        XYZ start = corners[(i - 1 + count) % count] ?? offsetLine.GetEndPoint(0);
                        XYZ end = corners[i] ?? offsetLine.GetEndPoint(1);
                        // Joints closer than 2 cm together mean the edge shrank to almost nothing,
                        // so it is skipped.
                        if (start.DistanceTo(end) < UnitConverter.FromCentimeters(2))
                        {
                            Atlandi++;
                            continue;
                        }
                        try
                        {
                            Line trimmed = Line.CreateBound(start, end);
                            // The trimmed line is used only if its direction stays within about 20
                            // degrees of the offset line (cosine above 0.94); a reversed or skewed
                            // result, or a line too short to create, leaves the untrimmed offset
                            // line.
                            if (trimmed.Direction.DotProduct(offsetLine.Direction) > 0.94)
                            {
                                wallCurve = trimmed;
                            }
                        }
                        catch { }
                    }

                    Wall wall;
                    try
                    {
                        // The wall is placed on the room's level with its height and base offset.
                        wall = Wall.Create(document, wallCurve, wallType.Id, room.LevelId, height, baseOffset, false, false);
                    }
                    catch (Exception ex)
                    {
                        Atlandi++;
                        warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Uyari_DuvarUretilemedi"), roomName, ex.Message));
                        continue;
                    }

                    // Parameters are copied before the height is set and the offset cleared, so
                    // the copy does not undo those two steps.
                    WallParameters.CopyWallParameters(wall, source);
                    // A height counts toward HeightSetCount only when a ceiling height exists and
                    // setting it succeeds.
                    if (ceilingHeight.HasValue && WallParameters.TrySetWallHeight(document, wall, ceilingHeight.Value))
                    {
                        heightSetCount++;
                    }
                    WallParameters.ClearWallOffset(wall);
                    // The key carries the source wall id only when the boundary element is a wall;
                    // otherwise that part is empty.
                    long? sourceWallId = source is Wall keyWall ? ElementHelpers.GetIdValue(keyWall.Id) : (long?)null;
                    WallKeys.WriteWallKey(wall, WallKeys.FormatWallKey(settings.Marker, ElementHelpers.GetIdValue(room.Id), roomName, sourceWallId));
                    if (source is Wall sourceWall)
                    {
                        // Openings are transferred using the boundary curve, not the offset one,
                        // and their counts are added to the running totals.
                        var (copied, skipped) = WallOpeningReader.TransferOpenings(document, sourceWall, wall, boundaryCurve, warnings);
                        copiedOpenings += copied;
                        skippedOpenings += skipped;
                    }
                    createdElements.Add(wall);
                    Basarili++;
                }
            }
            return (Basarili, Atlandi);
        }

        /// <summary>
        /// Builds a beam's frame on first request and caches it, null included, by element id.
        /// </summary>
        private BoundingBoxData GetFrame(Element element)
        {
            long id = ElementHelpers.GetIdValue(element.Id);
            if (!frameCache.TryGetValue(id, out var frame))
            {
                frame = LayoutBuilder.BuildWallFrame(element);
                frameCache[id] = frame;
            }
            return frame;
        }

        private void JoinWallsToFloors(List<Wall> walls, List<Floor> floors)
        {
            foreach (Wall wall in walls)
            {
                foreach (Floor floor in floors)
                {
                    try
                    {
                        if (!JoinGeometryUtils.AreElementsJoined(document, wall, floor))
                        {
                            JoinGeometryUtils.JoinGeometry(document, wall, floor);
                        }
                        // After joining, the order is switched if needed so that the floor is the
                        // element cutting the wall; a failure on any pair is ignored and the loop
                        // goes on.
                        if (!JoinGeometryUtils.IsCuttingElementInJoin(document, floor, wall))
                        {
                            JoinGeometryUtils.SwitchJoinOrder(document, floor, wall);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Stores a non-null cutter under its room and records its id in the flat set used by
        /// CutOpenings.
        /// </summary>
        private void AddRoomCutter(long roomId, Element cutter) { if (cutter == null) return; if (!roomCutters.TryGetValue(roomId, out var cutters)) { cutters = new List<Element>(); roomCutters[roomId] = cutters; } cutters.Add(cutter); roomCutterIds.Add(ElementHelpers.GetIdValue(cutter.Id)); }

        private int CreateColumnFaceWalls(Room room, WallType wallType, double offset)
        {
            BoundingBoxXYZ roomBox = room.get_BoundingBox(null);
            if (roomBox == null)
            {
                return 0;
            }

            int created = 0;
            // Elements already on the room boundary are left out, since the boundary walls cover
            // them.
            HashSet<long> boundaryIds = RoomSampling.CollectBoundaryIds(document, room);
            long roomId = ElementHelpers.GetIdValue(room.Id);
            double faceOffset = offset;
            double snapTolerance = UnitConverter.FromCentimeters(0.5);
            // The room name is null here, so if this is the first lookup for the room, an estimate
            // warning names the room by id.
            double? ceilingHeight = GetCeilingHeight(room, null).deger;
            // The ceiling height is used as the top only if it lies above the room's bottom;
            // otherwise the room box top is used.
            double top = (ceilingHeight.HasValue && ceilingHeight.Value > roomBox.Min.Z) ? ceilingHeight.Value : roomBox.Max.Z;
            // For example, a room box from 0 to 12 with a ceiling at 9 gives a sample height of
            // 4.5.
            double midZ = (roomBox.Min.Z + Math.Min(roomBox.Max.Z, top)) / 2.0;
            foreach (Element current in columnCandidates)
            {
                // Steel members not on the boundary are recorded for the notes and get no face
                // walls.
                if (!boundaryIds.Contains(ElementHelpers.GetIdValue(current.Id)))
                {
                    if (ElementJoiner.IsSteelStructuralMember(current))
                    {
                        steelMemberIds.Add(ElementHelpers.GetIdValue(current.Id));
                        continue;
                    }
                    BoundingBoxXYZ bb = current.get_BoundingBox(null);
                    // Columns with no bounding box, or whose box does not overlap the room box
                    // within the tolerance passed, are skipped.
                    if (bb == null || !GeometryUtils.BoundingBoxesOverlap(bb, roomBox, 2.0))
                    {
                        continue;
                    }
                    // One key per room and column, shared by all of that column's face walls.
                    string key = WallKeys.FormatColumnKey(settings.Marker, roomId, ElementHelpers.GetIdValue(current.Id));

                    foreach (BoundingBox face in GeometryUtils.GetPlanarFaceData(current))
                    {
                        // The sampling height is kept between the face's MinZ plus 5 cm and its
                        // MaxZ minus 5 cm, so the sample never sits right on the face's own
                        // limits.
                        double sampleZ = Math.Min(Math.Max(midZ, face.MinZ + UnitConverter.FromCentimeters(5)), face.MaxZ - UnitConverter.FromCentimeters(5));
                        foreach (Interval interval in RoomSampling.SampleRoomBand(room, face, offset, sampleZ, 0.5))
                        {
                            if (!(interval.Length < RoomSampling.MinStep))
                            {
                                // An interval starting within 0.5 cm of the face start is
                                // stretched past the face edge by the offset so it meets the
                                // adjacent face; otherwise the room boundary is searched from that
                                // point in the positive direction.
                                double start = ((interval.Start - face.MinAlong) <= snapTolerance) ? (interval.Start - faceOffset) : RoomSampling.FindBoundaryOffset(room, face, offset, sampleZ, interval.Start, 1.0, UnitConverter.FromCentimeters(10));
                                // The end is handled the same way, searching in the negative
                                // direction.
                                double end = ((face.MaxAlong - interval.End) <= snapTolerance) ? (interval.End + faceOffset) : RoomSampling.FindBoundaryOffset(room, face, offset, sampleZ, interval.End, -1.0, UnitConverter.FromCentimeters(10));
                                if (!(end - start < RoomSampling.MinStep))
                                {
                                    try
                                    {
                                        // Each face wall runs from the room box bottom to the
                                        // chosen top; a null result is ignored and a thrown error
                                        // becomes a warning naming the column.
                                        Wall wall = WallCreator.CreateWall(document, face, start, end, offset, wallType, key, roomBox.Min.Z, top);
                                        if (wall != null)
                                        {
                                            createdElements.Add(wall);
                                            created++;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Uyari_KolonYuzuUretilemedi"), ElementHelpers.GetIdValue(current.Id), ex.Message));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return created;
        }

        private (double? deger, TavanKotKaynagi kaynak) GetCeilingHeight(Room room, string roomName)
        {
            long roomId = ElementHelpers.GetIdValue(room.Id);
            // A cached result returns at once, so the estimate warning is issued at most once per
            // room.
            if (ceilingHeightCache.TryGetValue(roomId, out var cached))
            {
                return cached;
            }

            var (height, kaynak) = CeilingBuilder.FindCeilingHeight(document, room, settings.TipOnEki, settings.TavanKotSirasi);
            ceilingHeightCache[roomId] = (height, kaynak);

            // Only height sources that are not a modelled ceiling or slab (wall tops, the next
            // level, the room top) count as estimates and produce a warning.
            if (height.HasValue &&
                (kaynak == TavanKotKaynagi.Duvar || kaynak == TavanKotKaynagi.Kat || kaynak == TavanKotKaynagi.Bbox))
            {
                warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Uyari_TavanKotuTahmini"),
                    roomName ?? roomId.ToString(CultureInfo.InvariantCulture), CeilingBuilder.GetSourceLabel(kaynak), UnitConverter.ToMeters(height.Value)));
            }
            return (height, kaynak);
        }

        // Oda sınırında düz olmayan (eğri) bir segment var mı.
        private bool HasCurvedBoundary(Room room)
        {
            // Any error while reading the boundary counts as not curved.
            try
            {
                foreach (IList<BoundarySegment> loop in RoomSampling.GetBoundarySegments(room))
                {
                    foreach (BoundarySegment segment in loop)
                    {
                        Curve curve = segment.GetCurve();
                        if (curve != null && !BoundaryCurveReport.IsLine(curve))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        private int CreateCeiling(Room room, FloorType floorType,
            double thickness, string roomName)
        {
            // Rooms with any curved boundary segment get no ceiling; each such room is warned
            // about once and recorded for the notes.
            if (HasCurvedBoundary(room))
            {
                if (curvedCeilingRooms.Add(ElementHelpers.GetIdValue(room.Id)))
                {
                    warnings.Add(Dil.F("Egri_TavanAtlandi", roomName));
                }
                return 0;
            }

            // Without a ceiling height no ceiling is made, whatever the settings say.
            double? height = GetCeilingHeight(room, roomName).deger;
            if (!height.HasValue)
            {
                warnings.Add(Dil.F("Uyari_TavanKotuOkunamadi", roomName));
                return 0;
            }

            // The outline is drawn in from the room boundary by the wall plaster thickness minus
            // the overlap, floored at zero, so the ceiling runs under the wall plaster by the
            // overlap. For example, 2 cm plaster with a 3 cm overlap gives 0.
            double offset = Math.Max(0.0, UnitConverter.FromCentimeters(settings.SivaKalinlikCm - settings.TavanBindirmeCm));
            string key = WallKeys.FormatCeilingKey(settings.Marker, ElementHelpers.GetIdValue(room.Id));
            // Cutters are either a non-empty list of solids or null.
            List<Solid> cutters = CollectCeilingCutters(room);

            List<Floor> floors;
            try
            {
                floors = CeilingBuilder.CreateCeilingFloors(document, room, floorType, key, height.Value, offset, thickness, cutters, warnings);
            }
            catch (Exception ex)
            {
                warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Uyari_TavanUretilemedi"), roomName, ex.Message));
                return 0;
            }

            // An empty result is treated as a room with no usable boundary and adds no ceiling.
            if (floors.Count == 0)
            {
                warnings.Add(Dil.F("Uyari_TavanSinirYok", roomName));
                return 0;
            }

            createdElements.AddRange(floors);
            // When one room yields several ceiling floors, the extra pieces are counted as splits;
            // for example, three floors add two.
            if (floors.Count > 1)
            {
                splitCeilingCount += floors.Count - 1;
            }
            return floors.Count;
        }

        // Tavanı kesecek katıları oda kutusu içinde topla.
        private List<Solid> CollectCeilingCutters(Room room)
        {
            BoundingBoxXYZ bb = room.get_BoundingBox(null);
            if (bb == null)
            {
                return null;
            }
            // The model is regenerated first so that beam plaster created just before has solid
            // geometry to collect.
            document.Regenerate();
            List<Solid> solids = SolidOperations.CollectSolidsInBox(beamElements, bb, null);
            // Beam plaster parts for this room are added to the beam solids, so the ceiling is cut
            // by both.
            if (roomCutters.TryGetValue(ElementHelpers.GetIdValue(room.Id), out var cutterElements))
            {
                solids.AddRange(SolidOperations.CollectSolidsInBox(cutterElements, bb, null));
            }
            // An empty list is turned into null, the same as a room with no bounding box.
            return solids.Count > 0 ? solids : null;
        }

        // Üretilen duvarlarda boşlukları kes.
        private void CutOpenings()
        {
            // If no beams were collected, nothing is cut.
            if (beamElements == null || beamElements.Count == 0)
            {
                return;
            }

            foreach (Element current in createdElements)
            {
                // Only walls are cut, and beam plaster side walls are skipped because their ids
                // are room-cutter ids.
                if (!(current is Wall wall) || roomCutterIds.Contains(ElementHelpers.GetIdValue(wall.Id)))
                {
                    continue;
                }
                var (count, area) = WallOpeningCutter.CutWallOpenings(document, wall, beamElements, warnings);
                cutCount += count;
                cutArea += area;
            }
        }

        // Birleşimi olmayan duvar uçlarına kapak duvarı üret.
        private int CreateEndCaps(IList<Room> rooms, WallType wallType)
        {
            // The 1.2 cm extra makes each cap reach a little past the plaster on both faces of the
            // host wall.
            double thickness = UnitConverter.FromCentimeters(settings.SivaKalinlikCm);
            double extra = UnitConverter.FromCentimeters(1.2);
            int created = 0;
            // Each host wall is handled once, even if it bounded several rooms.
            foreach (KeyValuePair<long, Wall> pair in hostWalls)
            {
                Wall hostWall = pair.Value;
                // Only host walls whose location is a straight line get caps.
                if (((hostWall.Location as LocationCurve)?.Curve) is Line line)
                {
                    XYZ dir = line.Direction;
                    // The horizontal normal, perpendicular to the wall, gives the direction the
                    // cap runs across the wall end.
                    XYZ normal = XYZ.BasisZ.CrossProduct(dir);
                    // The room test uses the middle height of the wall's bounding box.
                    var midZ = (hostWall.get_BoundingBox(null) is BoundingBoxXYZ bb) ? (bb.Min.Z + bb.Max.Z) / 2.0 : line.GetEndPoint(0).Z + 4.0;
                    for (int end = 0; end < 2; end++)
                    {
                        try
                        {
                            // An end that already joins another element needs no cap; if reading
                            // the joins fails, the end is still checked.
                            ElementArray joined = (hostWall.Location as LocationCurve)?.get_ElementsAtJoin(end);
                            if (joined != null && joined.Size > 0) continue;
                        }
                        catch { }

                        XYZ endpoint = line.GetEndPoint(end);
                        XYZ outward = (end == 1) ? dir : dir.Negate();

                        bool hasInsert = false;
                        try
                        {
                            // An end is also skipped if any inserted instance has its point within
                            // 45 cm of it, measured in plan at the end point's height.
                            foreach (ElementId id in hostWall.FindInserts(true, false, false, false))
                            {
                                var inst = document.GetElement(id);
                                if (inst?.Location is LocationPoint lp && lp.Point != null && new XYZ(lp.Point.X, lp.Point.Y, endpoint.Z).DistanceTo(endpoint) < UnitConverter.FromCentimeters(45d))
                                {
                                    hasInsert = true;
                                    break;
                                }
                            }
                        }
                        catch { }
                        if (hasInsert) continue;

                        // A point 0.5 internal units past the end, at mid height, decides which
                        // room the cap belongs to; with no room found there, no cap is made.
                        XYZ testPoint = new XYZ(endpoint.X + outward.X * 0.5, endpoint.Y + outward.Y * 0.5, midZ);
                        Room room = null;
                        foreach (Room candidate in rooms) { try { if (candidate.IsPointInRoom(testPoint)) { room = candidate; break; } } catch { } }
                        if (room == null) continue;

                        // For example, a 20 cm host with 2 cm plaster gives a half-length of 10 +
                        // 2 + 1.2 = 13.2 cm, so the cap is 26.4 cm long.
                        double halfLength = hostWall.Width / 2.0 + thickness + extra;
                        // The cap line is centred half a plaster thickness beyond the wall end, so
                        // the cap's inner face sits on the end.
                        double centerX = endpoint.X + outward.X * thickness / 2d, centerY = endpoint.Y + outward.Y * thickness / 2d;
                        XYZ p1 = new XYZ(centerX + normal.X * halfLength, centerY + normal.Y * halfLength, endpoint.Z), p2 = new XYZ(centerX - normal.X * halfLength, centerY - normal.Y * halfLength, endpoint.Z);
                        // A user height of 1 cm or less falls back to the configured default, as
                        // for the boundary walls.
                        double height = ElementHelpers.GetParameterDouble(hostWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                        if (height <= UnitConverter.FromCentimeters(1)) height = UnitConverter.FromCentimeters(settings.VarsayilanYukseklikCm);

                        Wall cap;
                        try
                        {
                            // The cap is placed on the found room's level, using the host wall's
                            // base offset.
                            cap = Wall.Create(document, Line.CreateBound(p1, p2), wallType.Id, room.LevelId, height, ElementHelpers.GetParameterDouble(hostWall, BuiltInParameter.WALL_BASE_OFFSET), false, false);
                        }
                        catch (Exception ex)
                        {
                            warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Uyari_UcKapagiUretilemedi"), pair.Key, ex.Message));
                            continue;
                        }
                        WallParameters.CopyWallParameters(cap, hostWall);
                        WallParameters.ClearWallOffset(cap);
                        // The key links the cap to the room id and the host wall id.
                        WallKeys.WriteWallKey(cap, WallKeys.FormatEndCapKey(settings.Marker, ElementHelpers.GetIdValue(room.Id), pair.Key));
                        createdElements.Add(cap);
                        created++;
                    }
                }
            }
            return created;
        }
    }
}
