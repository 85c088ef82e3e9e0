/*
 * Places dimensions in a Revit plan view and deletes earlier ones of the same types.
 * DimensionSession keeps the view, its level elevation, three dimension types, counters and report
 * rows, and it calls the static helpers. Room boundaries become BoundarySegmentInfo lists through
 * RoomBoundaryReader. WallPairDimensioner turns facing wall segments into net dimensions, and
 * WallDimensionFactory turns the outermost walls of each facade into chain and overall requests.
 * Each dimension is made by DimensionCreator.Create, which returns either a dimension or an error
 * text rather than throwing. BuildBuildingChain stores axis segments that DimensionRoom reads
 * later, so it must run first for net dimensions to be dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;
using TelbeMex.Revit.Olcu;

namespace WallDimensioning
{
    /// <summary>
    /// Cephe duvarlarının uçtan uca ölçü kotası yollarının üretimi.
    /// 4 cephe yönü (Güney/Kuzey/Batı/Doğu) için en dıştaki duvarlar bulunur,
    /// bunların referansları ile cephe boyunca ölçü çizgisi oluşturulur.
    /// </summary>
    public static class WallDimensionFactory
    {
        /// <summary>
        /// Each entry pairs a facade's outward normal with the axis the facade runs along: the
        /// Guney and Kuzey facades run along X, the Bati and Dogu facades along Y.
        /// </summary>
        public static readonly (string Label, XYZ Normal, XYZ Direction)[] FacadeOrientations =
        {
            (Dil.S("Cephe_Guney"), new XYZ(0.0, -1.0, 0.0), new XYZ(1.0, 0.0, 0.0)),
            (Dil.S("Cephe_Kuzey"), new XYZ(0.0, 1.0, 0.0), new XYZ(1.0, 0.0, 0.0)),
            (Dil.S("Cephe_Bati"), new XYZ(-1.0, 0.0, 0.0), new XYZ(0.0, 1.0, 0.0)),
            (Dil.S("Cephe_Dogu"), new XYZ(1.0, 0.0, 0.0), new XYZ(0.0, 1.0, 0.0)),
        };

        /// <summary>
        /// The collector is scoped to view.Id, so only walls in this view are considered. Walls
        /// whose type name matches the prefix in RevitElementLookup.StartsWithIgnoreCase are
        /// skipped. Any LocationCurve passes, so curved walls are kept here as well.
        /// </summary>
        public static List<Wall> GetLinearWalls(Document doc, View view, string excludedTypePrefix)
        {
            var walls = new List<Wall>();
            foreach (Wall wall in new FilteredElementCollector(doc, view.Id).OfClass(typeof(Wall)).Cast<Wall>())
            {
                if (!RevitElementLookup.StartsWithIgnoreCase(ElementHelpers.GetTypeName(doc, wall), excludedTypePrefix)
                    && wall.Location is LocationCurve)
                {
                    walls.Add(wall);
                }
            }
            return walls;
        }

        /// <summary>
        /// Runs once per entry in FacadeOrientations. It finds the walls whose outer faces lie
        /// farthest along the normal, then gathers their faces along the facade axis and the
        /// extreme end faces of all walls. Near duplicates are merged, and a request is built only
        /// when at least two references remain. If the view has no usable walls, it returns an
        /// empty list.
        /// </summary>
        public static List<WallDimensionRequest> BuildWallDimensionRequests(Document doc, View view, string excludedTypePrefix, double mergeTolerance)
        {
            List<Wall> walls = GetLinearWalls(doc, view, excludedTypePrefix);
            if (walls.Count == 0)
                return new List<WallDimensionRequest>();

            var requests = new List<WallDimensionRequest>();
            foreach (var (label, normal, direction) in FacadeOrientations)
            {
                // Stays null when no wall has a face for this orientation, and then the
                // orientation is skipped.
                double? maxOffset = null;
                // Keyed by element id value, so each wall is stored only once per orientation.
                var wallOffsets = new Dictionary<long, (Wall Wall, double Offset)>();

                foreach (Wall wall in walls)
                {
                    // Skips straight walls that are not parallel to the facade axis: a |dot| below
                    // 0.999 means they are off by more than about 2.6 degrees. A curved wall gives
                    // a null line and is not skipped here. If reading the location throws, the
                    // exception is swallowed and the wall is kept.
                    try
                    {
                        var line = (wall.Location as LocationCurve)?.Curve as Line;
                        if (line != null && Math.Abs(line.Direction.DotProduct(direction)) < 0.999)
                            continue;
                    }
                    catch
                    {
                    }

                    // The wall's offset for this facade is the largest offset among the faces
                    // returned for the facade normal. A wall with no such face is not counted.
                    List<OffsetReference> faces = GeometryHelpers.FindFacesBehindPlane(wall, normal, 0.99);
                    if (faces.Count == 0)
                        continue;

                    double offset = faces.Max(f => f.Offset);
                    wallOffsets[ElementHelpers.GetIdValue(wall.Id)] = (wall, offset);
                    if (!maxOffset.HasValue || offset > maxOffset.Value)
                        maxOffset = offset;
                }

                if (!maxOffset.HasValue)
                    continue;

                // Walls whose outermost face lies within 10 cm of the farthest one count as outer
                // walls. The comparison is strict. Example: with a maximum of 1500 cm, a wall at
                // 1492 cm is kept, while walls at 1490 cm and 1488 cm are dropped.
                double tolerance = UnitConverter.FromCentimeters(10.0);
                List<Wall> outerWalls = wallOffsets.Values
                    .Where(v => v.Offset > maxOffset.Value - tolerance)
                    .Select(v => v.Wall)
                    .ToList();
                if (outerWalls.Count == 0)
                    continue;

                // The vertical faces of the outer walls along the axis become the intermediate
                // references of the facade chain.
                var points = new List<OffsetReference>();
                foreach (Wall outer in outerWalls)
                    points.AddRange(GeometryHelpers.FindVerticalFaces(outer, direction));

                // Every wall in the view is searched, not only the outer ones, so the chain spans
                // the building's full extent along the axis. Start faces are found against
                // direction.Negate(), and their offsets are negated so they are ordered on the
                // same scale as the end faces.
                var endFaces = new List<OffsetReference>();
                var startFaces = new List<OffsetReference>();
                foreach (Wall wall in walls)
                {
                    foreach (OffsetReference face in GeometryHelpers.FindFacesBehindPlane(wall, direction, 0.99))
                        endFaces.Add(face);
                    foreach (OffsetReference face in GeometryHelpers.FindFacesBehindPlane(wall, direction.Negate(), 0.99))
                        startFaces.Add(new OffsetReference(-face.Offset, face.Reference));
                }

                if (endFaces.Count == 0 || startFaces.Count == 0)
                    continue;

                // The largest end offset and the smallest start offset give the two extreme faces
                // along the facade.
                OffsetReference lastFace = endFaces.OrderByDescending(f => f.Offset).First();
                OffsetReference firstFace = startFaces.OrderBy(f => f.Offset).First();
                points.Add(lastFace);
                points.Add(firstFace);

                // RemoveNearDuplicates runs with the caller's mergeTolerance. Ends takes the first
                // and last merged entries as the two references of the overall dimension.
                List<OffsetReference> merged = GeometryHelpers.RemoveNearDuplicates(points, mergeTolerance);
                if (merged.Count >= 2)
                {
                    requests.Add(new WallDimensionRequest
                    {
                        Label = label,
                        FacadeNormal = normal,
                        Axis = direction,
                        Offset = maxOffset.Value,
                        Points = merged,
                        Ends = new List<OffsetReference> { merged[0], merged[merged.Count - 1] },
                    });
                }
            }
            return requests;
        }

        /// <summary>
        /// The line is placed on the facade normal at distance request.Offset + extraOffset and
        /// spans the references along the axis, with 20 cm added at each end. Only the normal's
        /// components set its position across the facade, and only start and end set it along the
        /// axis. Example: normal (0,-1,0), axis (1,0,0), Offset 40, extraOffset 3 and references
        /// from 0 to 30 give a line from (-m,-43) to (30+m,-43), where m is the margin. The
        /// references list must not be empty.
        /// </summary>
        public static (Dimension, string) CreateRequestDimension(Document doc, View view, WallDimensionRequest request,
            DimensionType dimensionType, double elevation, double extraOffset, List<OffsetReference> references)
        {
            XYZ facadeNormal = request.FacadeNormal;
            XYZ axis = request.Axis;
            var referenceArray = new ReferenceArray();
            foreach (OffsetReference item in references)
                referenceArray.Append(item.Reference);

            double margin = UnitConverter.FromCentimeters(20.0);
            double start = references[0].Offset - margin;
            double end = references[references.Count - 1].Offset + margin;
            double lineOffset = request.Offset + extraOffset;

            var basePoint = new XYZ(facadeNormal.X * lineOffset, facadeNormal.Y * lineOffset, elevation);
            var startPoint = new XYZ(basePoint.X + axis.X * start, basePoint.Y + axis.Y * start, elevation);
            var endPoint = new XYZ(basePoint.X + axis.X * end, basePoint.Y + axis.Y * end, elevation);
            return DimensionCreator.Create(doc, view, startPoint, endPoint, referenceArray, dimensionType);
        }
    }

    public static class WallPairDimensioner
    {
        /// <summary>
        /// Each unordered pair of segments is tested once. A pair is kept when the segments are
        /// parallel (|dot| ≥ 0.999), have opposite normals (dot ≤ -0.999), are at least
        /// minSeparation apart and overlap by at least minOverlap along the first segment's
        /// direction. For each pair of planes, only the pair with the widest overlap is returned.
        /// </summary>
        public static List<WallSegmentPair> FindPairedSegments(List<BoundarySegmentInfo> segments, double minOverlap, double minSeparation)
        {
            var pairs = new Dictionary<string, WallSegmentPair>();
            int count = segments.Count;
            for (int i = 0; i < count; i++)
            {
                BoundarySegmentInfo first = segments[i];
                for (int j = i + 1; j < count; j++)
                {
                    BoundarySegmentInfo second = segments[j];
                    if (Math.Abs(first.Direction.DotProduct(second.Direction)) < 0.999 || first.Normal.DotProduct(second.Normal) > -0.999)
                        continue;

                    // Distance from the first midpoint to the second, measured along the first
                    // segment's normal. It is positive when the two normals point toward each
                    // other. Example: first at y=0 with normal (0,1) and second at y=3.5 with
                    // normal (0,-1) give 3.5. Back-to-back faces give a negative value and fail
                    // the minSeparation test.
                    double separation = second.MidPoint.Subtract(first.MidPoint).DotProduct(first.Normal);
                    if (separation < minSeparation)
                        continue;

                    // Both segments are projected onto the first segment's direction and their
                    // intervals intersected. Example: 0..4 and 1..6 give an overlap of 1..4 with
                    // width 3. Disjoint intervals give a negative width.
                    XYZ axis = first.Direction;
                    double firstStart = GeometryUtils.DotProductXY(first.StartPoint, axis);
                    double firstEnd = GeometryUtils.DotProductXY(first.EndPoint, axis);
                    double secondStart = GeometryUtils.DotProductXY(second.StartPoint, axis);
                    double secondEnd = GeometryUtils.DotProductXY(second.EndPoint, axis);
                    double firstMin = Math.Min(firstStart, firstEnd);
                    double firstMax = Math.Max(firstStart, firstEnd);
                    double secondMin = Math.Min(secondStart, secondEnd);
                    double secondMax = Math.Max(secondStart, secondEnd);
                    double overlapStart = Math.Max(firstMin, secondMin);
                    double overlapEnd = Math.Min(firstMax, secondMax);
                    double overlap = overlapEnd - overlapStart;
                    if (overlap < minOverlap)
                        continue;

                    // Flips the normal into one fixed half-plane so that both orderings of the
                    // same two planes build the same key. For example, (0,-1) becomes (0,1) and
                    // (-1,0) becomes (1,0).
                    XYZ keyNormal = first.Normal;
                    if (keyNormal.X + keyNormal.Y < 0.0 || (Math.Abs(keyNormal.X) < 1e-06 && keyNormal.Y < 0.0))
                        keyNormal = keyNormal.Negate();

                    // The key is the normal and the two plane coordinates, each rounded to
                    // thousandths. Example: normal (0,1) with coordinates 2.0 and 5.5 gives
                    // "0:1000:2000:5500". Segments lying on the same two planes therefore share
                    // one key.
                    double firstCoord = GeometryUtils.DotProductXY(first.MidPoint, keyNormal);
                    double secondCoord = GeometryUtils.DotProductXY(second.MidPoint, keyNormal);
                    string key = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}",
                        (int)Math.Round(keyNormal.X * 1000.0),
                        (int)Math.Round(keyNormal.Y * 1000.0),
                        (int)Math.Round(Math.Min(firstCoord, secondCoord) * 1000.0),
                        (int)Math.Round(Math.Max(firstCoord, secondCoord) * 1000.0));

                    // A later pair replaces the stored one only when its overlap is strictly
                    // wider, so on a tie the earlier pair stays.
                    if (!pairs.TryGetValue(key, out WallSegmentPair existing) || overlap > existing.Width)
                    {
                        pairs[key] = new WallSegmentPair
                        {
                            First = first,
                            Second = second,
                            Separation = separation,
                            Center = (overlapStart + overlapEnd) / 2.0,
                            StartOffset = overlapStart,
                            EndOffset = overlapEnd,
                            Axis = axis,
                            Width = overlap,
                        };
                    }
                }
            }
            return new List<WallSegmentPair>(pairs.Values);
        }

        /// <summary>
        /// Measures across the gap between the two faces, using faces found along each segment's
        /// curve. If either face cannot be found, it returns an error without creating anything.
        /// </summary>
        public static (Dimension, string) CreatePairDimension(Document doc, View view, WallSegmentPair pair,
            DimensionType dimensionType, double elevation, double extraOffset)
        {
            Reference firstReference = GeometryHelpers.FindFaceAlongCurve(pair.First.Host, pair.First.SegmentCurve, pair.First.Normal);
            Reference secondReference = GeometryHelpers.FindFaceAlongCurve(pair.Second.Host, pair.Second.SegmentCurve, pair.Second.Normal);
            if (firstReference == null || secondReference == null)
                return (null, Dil.S("Hata_YuzReferansiYok"));

            var references = new ReferenceArray();
            references.Append(firstReference);
            references.Append(secondReference);

            XYZ axis = pair.Axis;
            XYZ normal = pair.First.Normal;
            XYZ midPoint = pair.First.MidPoint;

            // The line sits at StartOffset + extraOffset along the axis. If that would fall within
            // 5 cm of the overlap's end, it moves to the overlap's centre instead. Example: with
            // an overlap of 100..400 cm, an extraOffset of 50 gives 150. An extraOffset of 360
            // gives 460, which is beyond 395, so the line moves to 250.
            double position = pair.StartOffset + extraOffset;
            if (position > pair.EndOffset - UnitConverter.FromCentimeters(5.0))
                position = (pair.StartOffset + pair.EndOffset) / 2.0;

            // The first midpoint is slid along the axis to the chosen position and moved 30 cm
            // back against the normal. The line then runs Separation plus 60 cm along the normal,
            // so it extends 30 cm beyond each face.
            double shift = position - GeometryUtils.DotProductXY(midPoint, axis);
            double overshoot = UnitConverter.FromCentimeters(30.0);
            var startPoint = new XYZ(midPoint.X + axis.X * shift - normal.X * overshoot,
                                     midPoint.Y + axis.Y * shift - normal.Y * overshoot, elevation);
            var endPoint = new XYZ(startPoint.X + normal.X * (pair.Separation + 2.0 * overshoot),
                                   startPoint.Y + normal.Y * (pair.Separation + 2.0 * overshoot), elevation);
            return DimensionCreator.Create(doc, view, startPoint, endPoint, references, dimensionType);
        }
    }

    public static class DimensionCreator
    {
        /// <summary>
        /// Any exception from NewDimension becomes (null, message). A failure to set the type is
        /// swallowed, so the dimension keeps its default type and still counts as a success. If
        /// NewDimension returns null without throwing, the result is (null, null).
        /// </summary>
        public static (Dimension, string) Create(Document doc, View view, XYZ start, XYZ end,
            ReferenceArray references, DimensionType dimensionType)
        {
            Dimension dimension;
            try
            {
                dimension = doc.Create.NewDimension(view, Line.CreateBound(start, end), references);
            }
            catch (Exception ex)
            {
                return (null, Dil.F("Hata_NewDimension", ex.Message));
            }

            if (dimension != null && dimensionType != null)
            {
                try
                {
                    dimension.DimensionType = dimensionType;
                }
                catch
                {
                }
            }
            return (dimension, null);
        }
    }

    public static class RoomBoundaryReader
    {
        /// <summary>
        /// Holds only the architectural and structural column categories. Walls are recognised
        /// separately, by their type, in ReadRoomBoundaries.
        /// </summary>
        public static readonly long[] WallAndColumnCategories =
        {
            (long)BuiltInCategory.OST_Columns,
            (long)BuiltInCategory.OST_StructuralColumns,
        };

        /// <summary>
        /// Compares the element's category id with exactly the two entries above.
        /// </summary>
        public static bool IsWallOrColumn(Element element)
        {
            long categoryId = ElementHelpers.GetCategoryId(element);
            return categoryId == WallAndColumnCategories[0] || categoryId == WallAndColumnCategories[1];
        }

        /// <summary>
        /// Keeps segments whose host is a Wall, marked Duvar, or belongs to a column category,
        /// marked Kolon. Segments with any other host, or with no host, are dropped. Each kept
        /// segment carries flattened, normalised normal and direction vectors. Loops that end up
        /// empty are not returned, so the result can hold fewer loops than the room has. Warnings
        /// are returned rather than thrown.
        /// </summary>
        public static (List<List<BoundarySegmentInfo>>, List<string>) ReadRoomBoundaries(Document doc, Room room)
        {
            var loops = new List<List<BoundarySegmentInfo>>();
            var warnings = new List<string>();

            foreach (IList<BoundarySegment> loop in RoomSampling.GetBoundarySegments(room))
            {
                var segments = new List<BoundarySegmentInfo>();
                foreach (BoundarySegment segment in loop)
                {
                    Element host = doc.GetElement(segment.ElementId);
                    if (host == null)
                        continue;

                    Curve curve = segment.GetCurve();
                    SegmentTuru kind;
                    if (host is Wall)
                    {
                        kind = SegmentTuru.Duvar;
                    }
                    else
                    {
                        if (!IsWallOrColumn(host))
                            continue;
                        kind = SegmentTuru.Kolon;
                    }

                    // Only straight segments are kept. A curved wall segment adds a warning with
                    // its host id, while a curved column segment is dropped without a warning.
                    if (!(curve is Line line))
                    {
                        if (kind == SegmentTuru.Duvar)
                        {
                            warnings.Add(string.Format(CultureInfo.InvariantCulture, Dil.S("Uyari_YayDuvarOlculemedi"),
                                ElementHelpers.GetIdValue(host.Id)));
                        }
                        continue;
                    }

                    // Segments for which no inward direction is found are dropped, since pairing
                    // and chains need a side.
                    XYZ inward = GeometryUtils.FindInwardDirection(room, curve);
                    if (inward == null)
                        continue;

                    // Flattened to XY. A line with no horizontal length cannot be normalised, so
                    // it is skipped.
                    var direction = new XYZ(line.Direction.X, line.Direction.Y, 0.0);
                    if (direction.GetLength() < 1e-09)
                        continue;

                    // MidPoint is taken at normalised parameter 0.5, which is the curve's
                    // midpoint.
                    segments.Add(new BoundarySegmentInfo
                    {
                        Host = host,
                        SegmentCurve = curve,
                        Normal = new XYZ(inward.X, inward.Y, 0.0).Normalize(),
                        Direction = direction.Normalize(),
                        MidPoint = curve.Evaluate(0.5, true),
                        StartPoint = curve.GetEndPoint(0),
                        EndPoint = curve.GetEndPoint(1),
                        Kind = kind,
                    });
                }

                if (segments.Count > 0)
                    loops.Add(segments);
            }
            return (loops, warnings);
        }

        /// <summary>
        /// Flattens all loops in order. When kind is null, every segment is kept.
        /// </summary>
        public static List<BoundarySegmentInfo> FilterSegments(List<List<BoundarySegmentInfo>> loops, SegmentTuru? kind = null)
        {
            var result = new List<BoundarySegmentInfo>();
            foreach (List<BoundarySegmentInfo> loop in loops)
            {
                foreach (BoundarySegmentInfo segment in loop)
                {
                    if (!kind.HasValue || segment.Kind == kind.Value)
                        result.Add(segment);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts with the Kolon hosts on the room boundary. It then adds every column returned for
        /// the two categories whose bounding box reaches the room's box grown by 30 cm. Only X and
        /// Y are compared, so a column at any height inside that footprint counts. Ids are
        /// deduplicated. If the room has no bounding box, only the boundary columns are returned.
        /// </summary>
        public static List<Element> CollectObstacles(Document doc, Room room, List<List<BoundarySegmentInfo>> loops)
        {
            var elements = new Dictionary<long, Element>();
            foreach (BoundarySegmentInfo segment in FilterSegments(loops, SegmentTuru.Kolon))
                elements[ElementHelpers.GetIdValue(segment.Host.Id)] = segment.Host;

            BoundingBoxXYZ roomBox = room.get_BoundingBox(null);
            if (roomBox != null)
            {
                double margin = UnitConverter.FromCentimeters(30.0);
                foreach (BuiltInCategory category in new[] { BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_Columns })
                {
                    foreach (Element element in ElementHelpers.GetElementsByCategory(doc, category))
                    {
                        long id = ElementHelpers.GetIdValue(element.Id);
                        if (elements.ContainsKey(id))
                            continue;

                        BoundingBoxXYZ box = element.get_BoundingBox(null);
                        // Example: for a room box spanning 0..500 cm in X, a column whose Min.X is
                        // 520 is kept, but one at 540 is outside 530 and is skipped.
                        if (box == null
                            || box.Max.X < roomBox.Min.X - margin
                            || box.Min.X > roomBox.Max.X + margin
                            || box.Max.Y < roomBox.Min.Y - margin
                            || box.Min.Y > roomBox.Max.Y + margin)
                            continue;

                        elements[id] = element;
                    }
                }
            }
            return elements.Values.ToList();
        }
    }

    /// <summary>
    /// One dimensioning run in a plan view: its level's elevation, the three dimension types, the building
    /// chain's axis segments, the counters and report rows, and the warnings. The steps run in this order:
    /// RemoveEarlier, BuildBuildingChain, DimensionRoom for each room, DimensionFacades.
    /// </summary>
    public sealed class DimensionSession
    {
        private readonly Document _document;
        private readonly SivaAyarlari _settings;
        private readonly List<string> _warnings = new List<string>();
        private readonly ViewPlan _view;
        private readonly double _elevation;
        private readonly DimensionType _interiorType;
        private readonly DimensionType _exteriorType;
        private readonly DimensionType _buildingType;
        /// <summary>
        /// Filled only by BuildBuildingChain from chains that were created. When chains are off, it
        /// stays empty and DimensionRoom drops no net dimensions.
        /// </summary>
        private readonly List<WallDimensionBuilder.AxisSegment> _axisSegments = new List<WallDimensionBuilder.AxisSegment>();

        public DimensionSession(Document document, SivaAyarlari settings, ViewPlan view)
        {
            _document = document;
            _settings = settings;
            _view = view;
            // Every dimension line lies at the view's level. The types are found or made by name, so the
            // caller must have a transaction open.
            _elevation = GeometryUtils.GetLevelElevation(view.GenLevel);
            _interiorType = RevitElementLookup.FindOrCreateDimensionType(document, settings.IcOlcuTipAdi);
            _exteriorType = RevitElementLookup.FindOrCreateDimensionType(document, settings.DisOlcuTipAdi);
            _buildingType = RevitElementLookup.FindOrCreateDimensionType(document, settings.BinaOlcuTipAdi);
        }

        /// <summary>
        /// Returns the live list, so later steps keep appending to what the caller holds.
        /// </summary>
        public List<string> Warnings => _warnings;
        /// <summary>
        /// The counters only grow within the instance; nothing resets them between calls.
        /// </summary>
        public int RemovedInterior { get; private set; }
        public int RemovedBuilding { get; private set; }
        public int RemovedExterior { get; private set; }
        public int BuildingCount { get; private set; }
        public int NetCount { get; private set; }
        public int EliminatedNetCount { get; private set; }
        public int ChainCount { get; private set; }
        public int FacadeCount { get; private set; }
        public int FailedCount { get; private set; }
        /// <summary>
        /// Rows hold the chain's axis, segment count and total length.
        /// </summary>
        public List<string[]> BuildingRows { get; } = new List<string[]>();
        /// <summary>
        /// Rows hold the room name, net dimension count, joined widths and chain count.
        /// </summary>
        public List<string[]> RoomRows { get; } = new List<string[]>();
        /// <summary>
        /// Rows hold the facade label, chain segment count and overall length.
        /// </summary>
        public List<string[]> FacadeRows { get; } = new List<string[]>();

        private static double Cm(double centimeters) => UnitConverter.FromCentimeters(centimeters);

        /// <summary>
        /// Converts to centimetres with at most one decimal, using the format provider from
        /// Dil.Bicim. For example, 12.34 becomes 12.3 and 250 becomes 250.
        /// </summary>
        private static string FormatCm(double feet) => UnitConverter.ToCentimeters(feet).ToString("0.#", Dil.Bicim());

        /// <summary>
        /// Only dimensions that could not be created go through here, so FailedCount differs from
        /// the number of warnings.
        /// </summary>
        private void Fail(string warning)
        {
            _warnings.Add(warning);
            FailedCount++;
        }

        /// <summary>
        /// Deletes the earlier automatic dimensions about to be made again: the interior ones that refer only
        /// to these rooms' walls and columns, and every building-chain or facade dimension of its type.
        /// </summary>
        public void RemoveEarlier(IEnumerable<Room> rooms, bool interior, bool exterior)
        {
            // Building chains are removed only together with interior dimensions, and only when
            // chains are enabled.
            if (interior)
            {
                // Reads every room's boundaries again to find which walls and columns these rooms
                // own.
                RemovedInterior = DimensionRemover.DeleteDimensionsForRooms(_document, _view, _interiorType, rooms);
                if (_settings.IcOlcuBinaZincir)
                    RemovedBuilding = DimensionRemover.DeleteDimensionsOfType(_document, _view, _buildingType);
            }
            if (exterior)
                RemovedExterior = DimensionRemover.DeleteDimensionsOfType(_document, _view, _exteriorType);
        }

        /// <summary>The chains across the whole plan; their pieces are kept so that DimensionRoom can drop net dimensions they repeat.</summary>
        public void BuildBuildingChain()
        {
            // When building chains are off, nothing runs and _axisSegments stays empty.
            if (!_settings.IcOlcuBinaZincir)
                return;

            List<Element> elements = WallDimensionBuilder.CollectWallsForDimensioning(_document, _view, _settings.TipOnEki);
            // At least one Wall is required; columns alone do not produce a chain.
            if (!elements.OfType<Wall>().Any())
            {
                _warnings.Add(Dil.S("Uyari_BinaZinciriDuvarYok"));
                return;
            }

            // The fourth argument reaches FindFacesInBounds as an absolute height: the section cut above the
            // level. The subset tolerance also decides when two face offsets are the same.
            List<LinearSpan> lines = WallDimensionBuilder.BuildDimensionLines(_document, _view, elements,
                _elevation + Cm(_settings.IcOlcuBinaKesitKotuCm), Cm(_settings.IcOlcuBinaAltkumeTolCm),
                Cm(_settings.IcOlcuBinaKaydirmaCm), _settings.IcOlcuBinaKaydirmaAdet, Cm(_settings.IcOlcuBinaAyirmaCm),
                UnitConverter.FromMeters(_settings.IcOlcuBinaMinDuvarM), _settings.IcOlcuBinaMinReferans,
                _settings.IcOlcuBinaMinKapsam, Cm(_settings.IcOlcuBinaAltkumeTolCm));
            // Only chains that were actually created feed _axisSegments, so a chain that failed
            // cannot drop net dimensions.
            var created = new List<LinearSpan>();
            foreach (LinearSpan line in lines)
            {
                (Dimension dimension, string error) = WallDimensionBuilder.CreateDimension(_document, _view, line, _buildingType,
                    _elevation, Cm(_settings.IcOlcuBinaCizgiOfsetCm));
                if (dimension == null)
                {
                    Fail(Dil.F("Uyari_BinaZinciriUretilemedi", error));
                    continue;
                }
                created.Add(line);
                BuildingCount++;
                List<OffsetReference> references = line.References;
                // The axis is X when the direction is mostly along X (|X| > 0.5). The segment
                // count is references minus one, and the length runs from the first reference
                // offset to the last.
                BuildingRows.Add(new[]
                {
                    Math.Abs(line.Direction.X) > 0.5 ? "X" : "Y",
                    (references.Count - 1).ToString(Dil.Bicim()),
                    FormatCm(references[references.Count - 1].Offset - references[0].Offset),
                });
            }
            _axisSegments.AddRange(WallDimensionBuilder.GetAxisSegments(created));
        }

        /// <summary>One net dimension per pair of facing walls, then the chains along the room's walls.</summary>
        public void DimensionRoom(Room room)
        {
            string name = RoomSampling.GetRoomName(room);
            (List<List<BoundarySegmentInfo>> loops, List<string> warnings) = RoomBoundaryReader.ReadRoomBoundaries(_document, room);
            // Boundary warnings, such as those for curved walls, are merged into the session's
            // warnings.
            _warnings.AddRange(warnings);

            var widths = new List<string>();
            // Only Duvar segments are paired for net dimensions. Columns play a part only in
            // chains.
            List<BoundarySegmentInfo> walls = RoomBoundaryReader.FilterSegments(loops, SegmentTuru.Duvar);
            foreach (WallSegmentPair pair in WallPairDimensioner.FindPairedSegments(walls, Cm(_settings.IcOlcuMinOrtusmeCm), Cm(_settings.IcOlcuMinAciklikCm)))
            {
                // A net dimension that a building-chain segment already covers within the
                // tolerance is counted as eliminated and not created.
                if (_settings.IcOlcuNetMukerrerEle && WallDimensionBuilder.IsSegmentCovered(_axisSegments, pair, Cm(_settings.IcOlcuNetMukerrerTolCm)))
                {
                    EliminatedNetCount++;
                    continue;
                }
                (Dimension dimension, string error) = WallPairDimensioner.CreatePairDimension(_document, _view, pair, _interiorType,
                    _elevation, Cm(_settings.IcOlcuNetOfsetCm));
                if (dimension == null)
                {
                    Fail(Dil.F("Uyari_NetOlcuUretilemedi", name, error));
                    continue;
                }
                NetCount++;
                // The recorded width is the pair's Separation, the midpoint distance along the
                // first segment's normal.
                widths.Add(FormatCm(pair.Separation));
            }

            int chains = 0;
            if (_settings.IcOlcuZincir)
            {
                // When IcOlcuKolon is off, null is passed, so the chains are built without
                // obstacles.
                List<Element> obstacles = _settings.IcOlcuKolon ? RoomBoundaryReader.CollectObstacles(_document, room, loops) : null;
                foreach (SegmentGroup chain in ChainDimensionBuilder.BuildWallChains(loops, Cm(_settings.IcOlcuZincirTekillestirmeCm),
                    obstacles, Cm(_settings.IcOlcuKolonBantCm)))
                {
                    (Dimension dimension, string error) = ChainDimensionBuilder.CreateChainDimension(_document, _view, chain, _interiorType,
                        _elevation, Cm(_settings.IcOlcuZincirOfsetCm));
                    if (dimension == null)
                    {
                        Fail(name + ": " + error);
                        continue;
                    }
                    chains++;
                }
            }
            ChainCount += chains;
            RoomRows.Add(new[] { name, widths.Count.ToString(Dil.Bicim()), string.Join(" / ", widths), chains.ToString(Dil.Bicim()) });
        }

        /// <summary>For each facade its chain and its overall dimension.</summary>
        public void DimensionFacades()
        {
            List<WallDimensionRequest> requests = WallDimensionFactory.BuildWallDimensionRequests(_document, _view, _settings.TipOnEki,
                Cm(_settings.IcOlcuZincirTekillestirmeCm));
            // Adds only a warning. With no requests the loop below does nothing and no rows are
            // added.
            if (requests.Count == 0)
                _warnings.Add(Dil.S("Uyari_DisOlcuDuvarYok"));

            foreach (WallDimensionRequest request in requests)
            {
                // Each facade gets two dimensions: a chain through all Points at the chain offset
                // and an overall dimension through the two Ends at the total offset. Each one is
                // counted on its own, so FacadeCount can be up to twice the number of requests.
                foreach (var (references, offsetCm) in new[] { (request.Points, _settings.DisOlcuZincirOfsetCm), (request.Ends, _settings.DisOlcuToplamOfsetCm) })
                {
                    (Dimension dimension, string error) = WallDimensionFactory.CreateRequestDimension(_document, _view, request, _exteriorType,
                        _elevation, Cm(offsetCm), references);
                    if (dimension == null)
                        Fail(Dil.F("Olcu_CepheHatasi", request.Label, error));
                    else
                        FacadeCount++;
                }
                // The row is added even when both dimensions failed.
                FacadeRows.Add(new[]
                {
                    request.Label,
                    (request.Points.Count - 1).ToString(Dil.Bicim()),
                    FormatCm(request.Ends[1].Offset - request.Ends[0].Offset),
                });
            }
        }
    }

    /// <summary>
    /// Filled only by ReadRoomBoundaries. Normal and Direction are unit vectors in the XY plane,
    /// and Normal holds the direction from GeometryUtils.FindInwardDirection.
    /// </summary>
    public sealed class BoundarySegmentInfo
    {
        public Element Host;
        public Curve SegmentCurve;
        public XYZ Normal;
        public XYZ Direction;
        public XYZ MidPoint;
        public XYZ StartPoint;
        public XYZ EndPoint;
        public SegmentTuru Kind;
    }

    /// <summary>
    /// A reference together with its position along some axis. As a struct it is copied, so
    /// changing an offset means building a new value, as the facade start faces do.
    /// </summary>
    public struct OffsetReference
    {
        public double Offset;
        public Reference Reference;

        public OffsetReference(double offset, Reference reference)
        {
            Offset = offset;
            Reference = reference;
        }
    }

    /// <summary>
    /// Separation is measured along First.Normal. StartOffset, EndOffset and Center are coordinates
    /// along Axis, which is First.Direction. Width equals EndOffset minus StartOffset.
    /// </summary>
    public sealed class WallSegmentPair
    {
        public BoundarySegmentInfo First;
        public BoundarySegmentInfo Second;
        public double Separation;
        public double Center;
        public double StartOffset;
        public double EndOffset;
        public XYZ Axis;
        public double Width;
    }

    public sealed class SegmentGroup
    {
        public BoundarySegmentInfo Segment;
        public List<OffsetReference> Offsets = new List<OffsetReference>();
    }

    public sealed class LinearSpan
    {
        public XYZ Direction;
        public XYZ Perpendicular;
        public double Position;
        public double AnchorOffset;
        public double? Center;
        public List<OffsetReference> References = new List<OffsetReference>();
    }

    /// <summary>
    /// Offset is the outermost face's distance along FacadeNormal. Points are the chain's
    /// references, and Ends holds exactly the first and last of them.
    /// </summary>
    public sealed class WallDimensionRequest
    {
        public string Label;
        public XYZ FacadeNormal;
        public XYZ Axis;
        public double Offset;
        public List<OffsetReference> Points = new List<OffsetReference>();
        public List<OffsetReference> Ends = new List<OffsetReference>();
    }

    public static class DimensionRemover
    {
        /// <summary>
        /// Returns the element id values the dimension refers to. If References throws, the set is
        /// empty. References whose id cannot be read are skipped.
        /// </summary>
        private static HashSet<long> GetReferencedElementIds(Dimension dimension)
        {
            var ids = new HashSet<long>();
            ReferenceArray references;
            try
            {
                references = dimension.References;
            }
            catch
            {
                return ids;
            }

            foreach (Reference reference in references)
            {
                try
                {
                    ids.Add(ElementHelpers.GetIdValue(reference.ElementId));
                }
                catch
                {
                }
            }
            return ids;
        }

        /// <summary>
        /// Collects every boundary host of the rooms, walls and columns alike, together with the
        /// nearby columns from CollectObstacles.
        /// </summary>
        public static HashSet<long> GetRoomElementIds(Document doc, IEnumerable<Room> rooms)
        {
            var ids = new HashSet<long>();
            foreach (Room room in rooms)
            {
                List<List<BoundarySegmentInfo>> loops = RoomBoundaryReader.ReadRoomBoundaries(doc, room).Item1;
                foreach (BoundarySegmentInfo segment in RoomBoundaryReader.FilterSegments(loops))
                    ids.Add(ElementHelpers.GetIdValue(segment.Host.Id));
                foreach (Element obstacle in RoomBoundaryReader.CollectObstacles(doc, room, loops))
                    ids.Add(ElementHelpers.GetIdValue(obstacle.Id));
            }
            return ids;
        }

        /// <summary>
        /// Deletes dimensions of the given type whose referenced elements all belong to the rooms'
        /// set. A dimension that touches any other element, or has no readable reference, is kept.
        /// If the rooms yield no elements, nothing is deleted and it returns 0.
        /// </summary>
        public static int DeleteDimensionsForRooms(Document doc, View view, DimensionType dimensionType, IEnumerable<Room> rooms)
        {
            HashSet<long> roomElementIds = GetRoomElementIds(doc, rooms);
            if (roomElementIds.Count == 0)
                return 0;

            var matches = new List<ElementId>();
            foreach (Dimension dimension in GetDimensionsInView(doc, view))
            {
                if (dimension.GetTypeId() != dimensionType.Id)
                    continue;

                HashSet<long> referenced = GetReferencedElementIds(dimension);
                if (referenced.Count > 0 && referenced.IsSubsetOf(roomElementIds))
                    matches.Add(dimension.Id);
            }
            return ElementHelpers.DeleteElements(doc, matches);
        }

        /// <summary>
        /// Deletes every dimension of this type in the view, whatever it refers to. A null type
        /// deletes nothing and returns 0.
        /// </summary>
        public static int DeleteDimensionsOfType(Document doc, View view, DimensionType dimensionType)
        {
            if (dimensionType == null)
                return 0;

            List<ElementId> matches = GetDimensionsInView(doc, view)
                .Where(d => d.GetTypeId() == dimensionType.Id)
                .Select(d => d.Id)
                .ToList();
            return ElementHelpers.DeleteElements(doc, matches);
        }

        /// <summary>
        /// The collector is scoped to the view and returns instances only, not types.
        /// </summary>
        private static IEnumerable<Dimension> GetDimensionsInView(Document doc, View view)
        {
            return new FilteredElementCollector(doc, view.Id)
                .OfClass(typeof(Dimension))
                .WhereElementIsNotElementType()
                .Cast<Dimension>();
        }
    }
}
