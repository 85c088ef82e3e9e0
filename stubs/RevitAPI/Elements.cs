// Stand-in for the Revit API (Autodesk.Revit.DB element classes), not Revit: levels, walls, floors, ceilings,
// family instances (boxes such as columns and beams, or doors and windows hosted in a wall), openings, rooms,
// dimensions and views, each keeping the inputs it was made with. Geometry is read from the parameters when asked
// for; a wall's solid is its full box (inserts are not cut from it; its HOST_AREA_COMPUTED and HOST_VOLUME_COMPUTED
// do subtract them).
// Written from TelbeMex's calls; members marked "test-only" exist so tests can build a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        private Level(Document doc, double elevation) : base(doc, null, "Level") { Elevation = elevation; }

        public double Elevation { get; }
        public double ProjectElevation => Elevation;

        /// <summary>test-only</summary>
        public static Level Create(Document doc, double elevation) => new Level(doc, elevation);

        internal static double Z(Document doc, ElementId id) => (doc.GetElement(id) as Level)?.Elevation ?? 0;
    }

    public class CompoundStructure
    {
        private readonly double _width;
        internal CompoundStructure(double width) { _width = width; }
        public double GetWidth() => _width;

        /// <summary>Only the width is kept; the function and the material are accepted.</summary>
        public static CompoundStructure CreateSingleLayerCompoundStructure(MaterialFunctionAssignment layerFunction, double width, ElementId materialId) => new CompoundStructure(width);
    }

    public enum MaterialFunctionAssignment { Finish1 }

    public class HostObjAttributes : ElementType
    {
        internal HostObjAttributes(Document doc, string name, double width) : base(doc, name) { Thickness = width; }
        internal double Thickness { get; private set; }
        public CompoundStructure GetCompoundStructure() => new CompoundStructure(Thickness);
        public void SetCompoundStructure(CompoundStructure structure) => Thickness = structure.GetWidth();
    }

    public enum WallKind { Basic, Curtain }

    public class WallType : HostObjAttributes
    {
        private WallType(Document doc, string name, double width, WallKind kind) : base(doc, name, width) { Kind = kind; }
        public WallKind Kind { get; }
        public double Width => Thickness;

        /// <summary>test-only</summary>
        public static WallType Create(Document doc, string name, double width, WallKind kind = WallKind.Basic) => new WallType(doc, name, width, kind);
    }

    public class FloorType : HostObjAttributes
    {
        private FloorType(Document doc, string name, double thickness) : base(doc, name, thickness) { }

        /// <summary>test-only</summary>
        public static FloorType Create(Document doc, string name, double thickness) => new FloorType(doc, name, thickness);
    }

    public class HostObject : Element
    {
        internal HostObject(Document doc, BuiltInCategory category, string name) : base(doc, category, name)
        {
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, typeof(string));
        }

        /// <summary>Plan loops of floors and ceilings.</summary>
        internal List<IList<XYZ>> Plan { get; set; }

        /// <summary>Hosted family instances, and rectangular openings when asked for.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Doc.Elements.Where(e => e.Host == this && (addRectOpenings || !(e is Opening))).Select(e => e.Id).ToList();

        internal static List<IList<XYZ>> PlanOf(IEnumerable<CurveLoop> loops) => loops.Select(l => (IList<XYZ>)l.Points()).ToList();
    }

    public class Wall : HostObject
    {
        private readonly bool _flip;

        private Wall(Document doc, Line line, WallType type, ElementId levelId, double height, double offset, bool flip)
            : base(doc, BuiltInCategory.OST_Walls, type.Name)
        {
            TypeId = type.Id;
            Location = new LocationCurve(this, line);
            _flip = flip;
            AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, typeof(ElementId), levelId);
            AddParameter(BuiltInParameter.WALL_BASE_OFFSET, typeof(double), offset);
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, typeof(double), height);
            AddParameter(BuiltInParameter.WALL_HEIGHT_TYPE, typeof(ElementId), ElementId.InvalidElementId);
            AddParameter(BuiltInParameter.WALL_TOP_OFFSET, typeof(double), 0.0);
            Params[BuiltInParameter.HOST_AREA_COMPUTED] = new Parameter(() =>
                Line.Length * (Top - Bottom) - Doc.Elements.Where(e => e.Host == this).Sum(e => e is Opening o ? o.Area : ((FamilyInstance)e).InsertArea));
            Params[BuiltInParameter.HOST_VOLUME_COMPUTED] = new Parameter(() => Double(BuiltInParameter.HOST_AREA_COMPUTED) * Width);
        }

        internal bool[] NoJoin { get; } = new bool[2];
        private Line Line => (Line)((LocationCurve)Location).Curve;

        public WallType WallType => (WallType)Doc.GetElement(TypeId);
        public double Width => WallType.Width;

        /// <summary>The right-hand side of the location line, or the left one when flipped.</summary>
        public XYZ Orientation => new XYZ(Line.Direction.Y, -Line.Direction.X, 0).Multiply(_flip ? -1 : 1);

        internal double Bottom => Level.Z(Doc, LevelId) + Double(BuiltInParameter.WALL_BASE_OFFSET);

        /// <summary>The top level plus its offset when one is set, otherwise the base plus the unconnected height.</summary>
        internal double Top => Doc.GetElement(get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId()) is Level top
            ? top.Elevation + Double(BuiltInParameter.WALL_TOP_OFFSET)
            : Bottom + Double(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

        /// <summary>Corners of a plan rectangle across the wall, from along0 to along1 on its line.</summary>
        internal List<XYZ> Across(double along0, double along1)
        {
            XYZ a = Line.GetEndPoint(0), d = Line.Direction, s = XYZ.BasisZ.CrossProduct(d) * (Width / 2);
            return new List<XYZ> { a + d * along0 - s, a + d * along1 - s, a + d * along1 + s, a + d * along0 + s };
        }

        internal override IEnumerable<Solid> Solids() => new[] { Solid.Prism(new[] { Across(0, Line.Length) }, Bottom, Top) };

        /// <summary>Straight walls only; the level must exist.</summary>
        public static Wall Create(Document doc, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            var type = doc.GetElement(wallTypeId) as WallType ?? throw new ArgumentException("Not a wall type.");
            if (!(doc.GetElement(levelId) is Level) || !(curve is Line line)) throw new ArgumentException("A wall needs a level and a line.");
            return new Wall(doc, line, type, levelId, height, offset, flip);
        }
    }

    public static class WallUtils
    {
        public static void DisallowWallJoinAtEnd(Wall wall, int end) => wall.NoJoin[end] = true;
    }

    /// <summary>Its top sits at the level plus FLOOR_HEIGHTABOVELEVEL_PARAM; it is as thick as its type.</summary>
    public class Floor : HostObject
    {
        private Floor(Document doc, List<IList<XYZ>> plan, FloorType type, ElementId levelId) : base(doc, BuiltInCategory.OST_Floors, type.Name)
        {
            TypeId = type.Id;
            BaseLevel = levelId;
            Plan = plan;
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, typeof(double), 0.0);
            Params[BuiltInParameter.HOST_AREA_COMPUTED] = new Parameter(() => Solid.Prism(Plan, 0, 1).Volume);
            Params[BuiltInParameter.HOST_VOLUME_COMPUTED] = new Parameter(() => Double(BuiltInParameter.HOST_AREA_COMPUTED) * type.Thickness);
        }

        public static Floor Create(Document doc, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
        {
            var type = doc.GetElement(floorTypeId) as FloorType ?? throw new ArgumentException("Not a floor type.");
            if (!(doc.GetElement(levelId) is Level)) throw new ArgumentException("Not a level.");
            return new Floor(doc, PlanOf(profile), type, levelId);
        }

        internal override IEnumerable<Solid> Solids()
        {
            double top = Level.Z(Doc, BaseLevel) + Double(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            return new[] { Solid.Prism(Plan, top - ((FloorType)Doc.GetElement(TypeId)).Thickness, top) };
        }
    }

    /// <summary>test-only class: its bottom sits at the level plus the given height; it rises by its thickness.</summary>
    public class Ceiling : HostObject
    {
        private readonly double _bottom, _thickness;

        private Ceiling(Document doc, List<IList<XYZ>> plan, ElementId levelId, double bottom, double thickness)
            : base(doc, BuiltInCategory.OST_Ceilings, "Ceiling")
        {
            BaseLevel = levelId;
            Plan = plan;
            _bottom = bottom;
            _thickness = thickness;
        }

        /// <summary>test-only</summary>
        public static Ceiling Create(Document doc, IList<CurveLoop> profile, ElementId levelId, double heightAboveLevel, double thickness) =>
            new Ceiling(doc, PlanOf(profile), levelId, Level.Z(doc, levelId) + heightAboveLevel, thickness);

        internal override IEnumerable<Solid> Solids() => new[] { Solid.Prism(Plan, _bottom, _bottom + _thickness) };
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document doc, string name) : base(doc, name) { }
    }

    /// <summary>
    /// Either a box (columns, beams) or a door or window hosted in a wall. A column's height follows its
    /// FAMILY_BASE/TOP_LEVEL parameters; a hosted insert is one opening-cut solid through the wall's thickness.
    /// </summary>
    public class FamilyInstance : Element
    {
        private readonly List<XYZ> _plan;
        private readonly Func<(double, double)> _heights;
        private readonly BuiltInCategory? _cutStyle;

        private FamilyInstance(Document doc, BuiltInCategory category, ElementId levelId, List<XYZ> plan, XYZ point, Func<(double, double)> heights, BuiltInCategory? cutStyle)
            : base(doc, category, category.ToString())
        {
            TypeId = new FamilySymbol(doc, category.ToString()).Id;
            BaseLevel = levelId;
            Location = new LocationPoint(point);
            _plan = plan;
            _heights = heights;
            _cutStyle = cutStyle;
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, typeof(string));
        }

        public FamilySymbol Symbol => (FamilySymbol)Doc.GetElement(TypeId);
        /// <summary>The wall a door or window sits in; null for a box.</summary>
        public new Element Host { get => base.Host; internal set => base.Host = value; }
        public StructuralMaterialType StructuralMaterialType { get; internal set; }
        internal double InsertArea { get; private set; }

        internal override IEnumerable<Solid> Solids()
        {
            var (z0, z1) = _heights();
            return new[] { Solid.Prism(new[] { _plan }, z0, z1) };
        }

        internal override ElementId SolidStyle() => _cutStyle.HasValue ? GraphicsStyle.Of(Doc, _cutStyle.Value).Id : null;

        /// <summary>test-only: a box from min to max (a column, beam or any other box-shaped family).</summary>
        public static FamilyInstance Create(Document doc, BuiltInCategory category, ElementId levelId, XYZ min, XYZ max)
        {
            var plan = new List<XYZ> { min, new XYZ(max.X, min.Y, 0), max, new XYZ(min.X, max.Y, 0) };
            bool column = category == BuiltInCategory.OST_Columns || category == BuiltInCategory.OST_StructuralColumns;
            FamilyInstance fi = null;
            fi = new FamilyInstance(doc, category, levelId, plan, new XYZ((min.X + max.X) / 2, (min.Y + max.Y) / 2, min.Z), () => !column ? (min.Z, max.Z)
                : (Level.Z(doc, fi.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).AsElementId()) + fi.Double(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM),
                   Level.Z(doc, fi.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId()) + fi.Double(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM)), null);
            if (column)
            {
                double z = Level.Z(doc, levelId);
                fi.AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, typeof(ElementId), levelId);
                fi.AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, typeof(double), min.Z - z);
                fi.AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, typeof(ElementId), levelId);
                fi.AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, typeof(double), max.Z - z);
            }
            if (category == BuiltInCategory.OST_StructuralFraming)
            {
                // A beam's location line runs along the box's longer plan side, through its middle, at its top.
                XYZ mid = (min + max) * 0.5, half = max.X - min.X >= max.Y - min.Y ? new XYZ((max.X - min.X) / 2, 0, 0) : new XYZ(0, (max.Y - min.Y) / 2, 0);
                fi.Location = new LocationCurve(fi, Line.CreateBound(new XYZ(mid.X, mid.Y, max.Z) - half, new XYZ(mid.X, mid.Y, max.Z) + half));
            }
            return fi;
        }

        /// <summary>test-only: a door or window in the wall, centred <paramref name="along"/> from its start, sill above its level.</summary>
        public static FamilyInstance Create(Document doc, BuiltInCategory category, Wall host, double along, double sill, double width, double height)
        {
            double z = Level.Z(doc, host.LevelId) + sill;
            var line = ((LocationCurve)host.Location).Curve;
            var cut = category == BuiltInCategory.OST_Doors ? BuiltInCategory.OST_DoorsOpeningCut : BuiltInCategory.OST_WindowsOpeningCut;
            var fi = new FamilyInstance(doc, category, host.LevelId, host.Across(along - width / 2, along + width / 2),
                line.Evaluate(along, false), () => (z, z + height), cut) { Host = host, InsertArea = width * height };
            fi.Symbol.AddParameter(BuiltInParameter.FAMILY_WIDTH_PARAM, typeof(double), width);
            fi.Symbol.AddParameter(BuiltInParameter.FAMILY_HEIGHT_PARAM, typeof(double), height);
            fi.AddParameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, typeof(double), sill);
            return fi;
        }
    }

    public class GraphicsStyle : Element
    {
        private GraphicsStyle(Document doc, BuiltInCategory category) : base(doc, null, category.ToString()) { GraphicsStyleCategory = new Category(category); }

        public Category GraphicsStyleCategory { get; }

        internal static GraphicsStyle Of(Document doc, BuiltInCategory category) =>
            doc.Elements.OfType<GraphicsStyle>().FirstOrDefault(g => g.GraphicsStyleCategory.Id.Value == (long)category) ?? new GraphicsStyle(doc, category);
    }

    /// <summary>A rectangular wall opening between two opposite corners.</summary>
    public class Opening : Element
    {
        internal Opening(Document doc, Wall wall, XYZ a, XYZ b) : base(doc, null, "Opening")
        {
            Host = wall;
            BoundaryRect = new List<XYZ> { a, b };
        }

        public IList<XYZ> BoundaryRect { get; }

        internal double Area => new XYZ(BoundaryRect[1].X - BoundaryRect[0].X, BoundaryRect[1].Y - BoundaryRect[0].Y, 0).GetLength() * Math.Abs(BoundaryRect[1].Z - BoundaryRect[0].Z);

        /// <summary>The rectangle widened across the host wall's thickness.</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var wall = (Wall)Host;
            XYZ s = XYZ.BasisZ.CrossProduct(((Line)((LocationCurve)wall.Location).Curve).Direction) * (wall.Width / 2);
            return BoundingBoxXYZ.Of(BoundaryRect.SelectMany(p => new[] { p + s, p - s }));
        }
    }

    public class Material : Element
    {
        private Material(Document doc, string name) : base(doc, null, name) { }

        public static ElementId Create(Document doc, string name)
        {
            if (doc.Elements.OfType<Material>().Any(m => m.Name == name)) throw new ArgumentException("The name is already in use.");
            return new Material(doc, name).Id;
        }
    }

    public enum DimensionStyleType { Linear }

    public class DimensionType : ElementType
    {
        private DimensionType(Document doc, string name) : base(doc, name) { }
        public DimensionStyleType StyleType { get; internal set; }

        /// <summary>test-only: a linear dimension style, which the code duplicates under its own names.</summary>
        public static DimensionType Create(Document doc, string name) => new DimensionType(doc, name);
    }

    public class Dimension : Element
    {
        internal Dimension(Document doc, View view, Line line, ReferenceArray references) : base(doc, null, "Dimension")
        {
            OwnerViewId = view.Id;
            Curve = line;
            References = new ReferenceArray();
            references.Items.ForEach(References.Append);
            TypeId = doc.Elements.OfType<DimensionType>().FirstOrDefault(t => t.StyleType == DimensionStyleType.Linear)?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>test-only: the line the dimension was placed on.</summary>
        public Line Curve { get; }
        public ReferenceArray References { get; }

        public DimensionType DimensionType
        {
            set => TypeId = value?.Id ?? throw new ArgumentNullException(nameof(value));
        }
    }

    /// <summary>Undefined, Schedule and DrawingSheet are what the stand-in's own views report.</summary>
    public enum ViewType { Undefined, DraftingView, Legend, Schedule, DrawingSheet }

    public class View : Element
    {
        internal View(Document doc, string name, ViewType type) : base(doc, null, name) { ViewType = type; }
        public bool IsTemplate { get; internal set; }
        /// <summary>The level a plan view shows; null for the stand-in's own views.</summary>
        public Level GenLevel { get; internal set; }
        public ViewType ViewType { get; }

        /// <summary>test-only: a legend view with the name.</summary>
        public static View CreateLegend(Document doc, string name) => new View(doc, name, ViewType.Legend);
    }

    /// <summary>A plan view of a level; like the stand-in's other views it shows every model element.</summary>
    public class ViewPlan : View
    {
        private ViewPlan(Document doc, Level level) : base(doc, "Plan " + level.Id.Value, ViewType.Undefined) { GenLevel = level; }

        /// <summary>test-only</summary>
        public static ViewPlan Create(Document doc, Level level) => new ViewPlan(doc, level);
    }

    /// <summary>The boundary options are accepted; a room always gives the boundary it was built with.</summary>
    public enum SpatialElementBoundaryLocation { Finish }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
    }

    public class BoundarySegment
    {
        private readonly Curve _curve;
        internal BoundarySegment(ElementId id, Curve curve) { ElementId = id; _curve = curve; }
        public ElementId ElementId { get; }
        public Curve GetCurve() => _curve;
    }

    public class SpatialElement : Element
    {
        internal SpatialElement(Document doc, BuiltInCategory category) : base(doc, category, "") { }

        internal List<IList<BoundarySegment>> Boundary { get; set; } = new List<IList<BoundarySegment>>();
        internal List<IList<XYZ>> Loops => Boundary.Select(l => (IList<XYZ>)l.Select(s => s.GetCurve().GetEndPoint(0)).ToList()).ToList();

        public double Area => Math.Abs(Loops.Sum(l => Poly.SignedArea(l)));
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => Boundary.Select(l => (IList<BoundarySegment>)l.ToList()).ToList();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>Holds the boundary and height it was built with; IsPointInRoom tests the polygon and the height.</summary>
    public class Room : SpatialElement
    {
        private readonly double _z0, _z1;

        private Room(Document doc, ElementId levelId, double height, IList<XYZ> corners) : base(doc, BuiltInCategory.OST_Rooms)
        {
            BaseLevel = levelId;
            _z0 = Autodesk.Revit.DB.Level.Z(doc, levelId);
            _z1 = _z0 + height;
            AddParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, typeof(string));
            AddParameter(BuiltInParameter.ROOM_NUMBER, typeof(string));
            AddParameter(BuiltInParameter.ROOM_NAME, typeof(string));
            AddParameter(BuiltInParameter.ROOM_HEIGHT, typeof(double), height).IsReadOnly = true;
            AddParameter(BuiltInParameter.ROOM_LOWER_OFFSET, typeof(double), 0.0).IsReadOnly = true;
            var pts = corners.Select(p => new XYZ(p.X, p.Y, _z0)).ToList();
            if (Poly.SignedArea(pts) < 0) pts.Reverse();
            var bounding = doc.Elements.Where(e => e.Cat == BuiltInCategory.OST_Columns || e.Cat == BuiltInCategory.OST_StructuralColumns)
                .Concat(doc.Elements.OfType<Wall>()).ToList();
            var loop = new List<BoundarySegment>();
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ a = pts[i], b = pts[(i + 1) % pts.Count], d = (b - a).Normalize();
                XYZ probe = (a + b) * 0.5 + new XYZ(d.Y, -d.X, 0) * 0.01 + new XYZ(0, 0, height / 2);
                var host = bounding.FirstOrDefault(e => e.Solids().Any(s => s.Contains(probe)));
                loop.Add(new BoundarySegment(host?.Id ?? ElementId.InvalidElementId, Line.CreateBound(a, b)));
            }
            Boundary.Add(loop);
        }

        public bool IsPointInRoom(XYZ p) => p.Z >= _z0 && p.Z <= _z1 && Poly.Contains(Loops, p.X, p.Y);

        public override BoundingBoxXYZ get_BoundingBox(View view) =>
            BoundingBoxXYZ.Of(Loops.SelectMany(l => l).SelectMany(p => new[] { new XYZ(p.X, p.Y, _z0), new XYZ(p.X, p.Y, _z1) }));

        /// <summary>
        /// test-only: a room on the level, <paramref name="height"/> tall, whose boundary runs through the corners
        /// (made counter-clockwise). Each side is credited to the column or wall found just outside its middle, so a
        /// side must not span two bounding elements (add a corner where one ends).
        /// </summary>
        public static Room Create(Document doc, ElementId levelId, double height, params XYZ[] corners) => new Room(doc, levelId, height, corners);

        /// <summary>
        /// test-only: side <paramref name="side"/> (from corner side to corner side + 1, counter-clockwise) becomes an arc
        /// through <paramref name="through"/>, credited to the same element; the plan tests still use its chord.
        /// </summary>
        public void BendSide(int side, XYZ through)
        {
            BoundarySegment s = Boundary[0][side];
            Boundary[0][side] = new BoundarySegment(s.ElementId, Arc.Create(s.GetCurve().GetEndPoint(0), s.GetCurve().GetEndPoint(1), through));
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>0 stands for any material other than steel.</summary>
    public enum StructuralMaterialType { Steel = 1 }
}
