// Stand-in for the Revit API (Autodesk.Revit.DB model), not Revit: an in-memory Document holding elements by
// ElementId, a parameter table per element, collectors filtering the element list, joins kept as pairs (they do
// not change geometry), and transactions keeping a status (changes apply at once; RollBack does not undo them).
// Written from TelbeMex's calls; members marked "test-only" exist so tests can build a model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(long value) { Value = value; }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public long Value { get; }

        public override bool Equals(object obj) => obj is ElementId o && o.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    /// <summary>Only the two column categories carry Revit's numbers (the code compares them); the rest are just distinct.</summary>
    public enum BuiltInCategory
    {
        OST_Ceilings, OST_Doors, OST_DoorsOpeningCut, OST_Floors, OST_Rooms, OST_StructuralFraming, OST_Walls, OST_Windows,
        OST_WindowsOpeningCut, OST_Columns = -2000100, OST_StructuralColumns = -2001330,
    }

    /// <summary>INSTANCE_SILL_HEIGHT_PARAM carries Revit's number (the code reads it by number).</summary>
    public enum BuiltInParameter
    {
        ALL_MODEL_INSTANCE_COMMENTS, FAMILY_BASE_LEVEL_OFFSET_PARAM, FAMILY_BASE_LEVEL_PARAM, FAMILY_HEIGHT_PARAM,
        FAMILY_TOP_LEVEL_OFFSET_PARAM, FAMILY_TOP_LEVEL_PARAM, FAMILY_WIDTH_PARAM, FLOOR_HEIGHTABOVELEVEL_PARAM,
        GENERIC_HEIGHT, GENERIC_WIDTH, HOST_AREA_COMPUTED, HOST_VOLUME_COMPUTED, ROOM_HEIGHT, ROOM_LOWER_OFFSET, ROOM_NAME, ROOM_NUMBER,
        WALL_BASE_CONSTRAINT, WALL_BASE_OFFSET, WALL_HEIGHT_TYPE, WALL_TOP_OFFSET, WALL_USER_HEIGHT_PARAM,
        INSTANCE_SILL_HEIGHT_PARAM = -1001361,
    }

    public class Category
    {
        internal Category(BuiltInCategory c) { Id = new ElementId((long)c); }
        public ElementId Id { get; }
        public static Category GetCategory(Document doc, BuiltInCategory c) => new Category(c);
    }

    /// <summary>A value of one storage kind (the kind of its first value); a computed one is read-only.</summary>
    public class Parameter : APIObject
    {
        private object _value;
        private readonly Type _kind;
        private readonly Func<double> _computed;

        internal Parameter(Type kind, object value = null) { _kind = kind; _value = value; }
        internal Parameter(Func<double> computed) { _kind = typeof(double); _computed = computed; IsReadOnly = true; }

        internal Parameter Copy() => (Parameter)MemberwiseClone();

        public bool HasValue => _computed != null || _value != null;
        public double AsDouble() => _computed?.Invoke() ?? (_value is double d ? d : _value is int i ? i : 0);
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;
        public string AsString() => _value as string;
        public bool Set(double v) => Put(v);
        public bool Set(int v) => Put(v);
        public bool Set(string v) => Put(v);
        public bool Set(ElementId v) => Put(v);

        private bool Put(object v)
        {
            if (IsReadOnly) throw new InvalidOperationException("The parameter is read-only.");
            if (v.GetType() != _kind) return false;
            _value = v;
            return true;
        }
    }

    public class Location : APIObject { }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ p) { Point = p; }
        public XYZ Point { get; }
    }

    public class LocationCurve : Location
    {
        private readonly Element _owner;
        internal LocationCurve(Element owner, Curve c) { _owner = owner; Curve = c; }

        public Curve Curve { get; }

        /// <summary>The other walls with an end at this end, unless joins are disallowed at either end.</summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            var joined = new List<Element>();
            if (!(_owner is Wall w) || w.NoJoin[end]) return new ElementArray(joined);
            XYZ p = Curve.GetEndPoint(end);
            foreach (var o in _owner.Doc.Elements.OfType<Wall>())
                for (int e = 0; e < 2 && o != w; e++)
                    if (!o.NoJoin[e] && (o.Location as LocationCurve)?.Curve.GetEndPoint(e).DistanceTo(p) < 1e-4) joined.Add(o);
            return new ElementArray(joined);
        }
    }

    public class ElementArray : APIObject
    {
        private readonly List<Element> _items;
        internal ElementArray(List<Element> items) { _items = items; }
        public int Size => _items.Count;
    }

    public class ElementSet : APIObject { }

    public class Element
    {
        private string _name;

        internal Element(Document doc, BuiltInCategory? category, string name)
        {
            Doc = doc;
            Cat = category;
            _name = name;
            Id = doc.Add(this);
        }

        internal Document Doc { get; }
        internal BuiltInCategory? Cat { get; }
        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        internal ElementId BaseLevel { get; set; } = ElementId.InvalidElementId;
        internal Element Host { get; set; }
        internal bool Deleted { get; set; }
        internal Dictionary<BuiltInParameter, Parameter> Params { get; private set; } = new Dictionary<BuiltInParameter, Parameter>();
        internal Dictionary<string, Parameter> Named { get; private set; } = new Dictionary<string, Parameter>();

        public ElementId Id { get; private set; }
        public Category Category => Cat.HasValue ? new Category(Cat.Value) : null;
        public bool IsValidObject => !Deleted;
        public ElementId LevelId => Params.TryGetValue(BuiltInParameter.WALL_BASE_CONSTRAINT, out var p) ? p.AsElementId() : BaseLevel;
        public Location Location { get; internal set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>Views and element types keep unique names within their class, as in Revit.</summary>
        public string Name
        {
            get => _name;
            set
            {
                if ((this is View || this is ElementType) && Doc.Elements.Any(e => e != this && e.GetType() == GetType() && e.Name == value))
                    throw new ArgumentException("The name is already in use.");
                _name = value;
            }
        }

        public ElementId GetTypeId() => TypeId;
        public Parameter get_Parameter(BuiltInParameter p) => Params.TryGetValue(p, out var v) ? v : null;
        public Parameter LookupParameter(string name) => Named.TryGetValue(name, out var v) ? v : Doc.ParameterBindings.Instance(this, name);

        /// <summary>
        /// The view argument is ignored, so every call gives the box of all the element's solid
        /// vertices, or null with none. Revit gives the box of the element as shown in that view,
        /// and the model box when the view is null.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view) => BoundingBoxXYZ.Of(Solids().SelectMany(s => s.Vertices));

        /// <summary>Built afresh on each call; faces carry references only when the options ask for them.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            // Only ComputeReferences is read from the options. Revit also applies the options'
            // detail level and view when it builds geometry, so the same element can give
            // different solids there.
            var solids = Solids().Select(s => (GeometryObject)s.Tag(Id, options.ComputeReferences, SolidStyle())).ToList();
            return solids.Count == 0 ? null : new GeometryElement(solids);
        }

        internal virtual IEnumerable<Solid> Solids() => Enumerable.Empty<Solid>();
        internal virtual ElementId SolidStyle() => null;

        internal Parameter AddParameter(BuiltInParameter p, Type kind, object value = null) => Params[p] = new Parameter(kind, value);
        internal double Double(BuiltInParameter p) => get_Parameter(p)?.AsDouble() ?? 0;

        internal Element CopyAs(string name)
        {
            var copy = (Element)MemberwiseClone();
            copy.Id = Doc.Add(copy);
            copy._name = name;
            copy.Params = Params.ToDictionary(p => p.Key, p => p.Value.Copy());
            copy.Named = Named.ToDictionary(p => p.Key, p => p.Value.Copy());
            return copy;
        }
    }

    public class ElementType : Element
    {
        internal ElementType(Document doc, string name) : base(doc, null, name) { }

        public ElementType Duplicate(string name)
        {
            if (Doc.Elements.Any(e => e.GetType() == GetType() && e.Name == name))
                throw new ArgumentException("The name is already in use.");
            return (ElementType)CopyAs(name);
        }
    }

    public class Document
    {
        private long _nextId = 1;
        private readonly SortedDictionary<long, Element> _elements = new SortedDictionary<long, Element>();

        /// <summary>test-only: an empty model.</summary>
        public Document() { Create = new Creation.Document(this); }

        public Creation.Document Create { get; }
        public BindingMap ParameterBindings { get; } = new BindingMap();
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();

        internal IEnumerable<Element> Elements => _elements.Values.ToList();
        internal List<(ElementId Cutter, ElementId Cut)> Joins { get; } = new List<(ElementId, ElementId)>();
        internal Units Units { get; } = new Units();

        internal ElementId Add(Element e)
        {
            var id = new ElementId(_nextId++);
            _elements[id.Value] = e;
            return id;
        }

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id.Value, out var e) ? e : null;
        public Units GetUnits() => Units;

        /// <summary>Geometry is derived from parameters whenever it is read, so there is nothing to regenerate.</summary>
        public void Regenerate() { }

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });

        /// <summary>Deletes the elements and whatever they host (inserts, openings); returns every deleted id.</summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            var gone = new List<Element>();
            foreach (var id in ids)
                gone.Add(GetElement(id) ?? throw new ArgumentException("The element does not exist in the document."));
            // Only elements whose Host is in the list are added, and the loop also follows hosts
            // of hosts. Revit also deletes other elements that depend on a deleted one, which this
            // stub leaves in the document.
            for (int i = 0; i < gone.Count; i++)
                gone.AddRange(Elements.Where(e => e.Host == gone[i] && !gone.Contains(e)));
            foreach (var e in gone.Distinct())
            {
                _elements.Remove(e.Id.Value);
                e.Deleted = true;
                Joins.RemoveAll(j => j.Cutter == e.Id || j.Cut == e.Id);
            }
            return gone.Distinct().Select(e => e.Id).ToList();
        }
    }

    public abstract class ElementFilter
    {
        public bool PassesFilter(Element e) => Passes(e);
        internal abstract bool Passes(Element e);
    }

    /// <summary>Solids must overlap with volume; where the Boolean cannot decide it compares bounding boxes.</summary>
    public class ElementIntersectsElementFilter : ElementFilter
    {
        private readonly Element _element;
        public ElementIntersectsElementFilter(Element element) { _element = element; }

        internal override bool Passes(Element e) =>
            e.Id != _element.Id && _element.Solids().Any(a => e.Solids().Any(b => Overlap(a, b)));

        private static bool Overlap(Solid a, Solid b)
        {
            try { return Solid.Boolean(a, b, BooleanOperationsType.Intersect).Volume > 1e-9; }
            catch (InvalidOperationException)
            {
                BoundingBoxXYZ p = BoundingBoxXYZ.Of(a.Vertices), q = BoundingBoxXYZ.Of(b.Vertices);
                return p.Min.X < q.Max.X && q.Min.X < p.Max.X && p.Min.Y < q.Max.Y && q.Min.Y < p.Max.Y && p.Min.Z < q.Max.Z && q.Min.Z < p.Max.Z;
            }
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document _doc;
        private readonly List<Func<Element, bool>> _tests = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document doc) { _doc = doc; }

        /// <summary>Elements owned by the view, plus model elements when the view shows the model.</summary>
        public FilteredElementCollector(Document doc, ElementId viewId) : this(doc)
        {
            var view = doc.GetElement(viewId) as View ?? throw new ArgumentException("The view does not exist.");
            bool model = !(view is ViewSheet || view is ViewSchedule || view.ViewType == ViewType.Legend || view.ViewType == ViewType.DraftingView);
            // Every model element passes in a model view whatever its position, visibility or
            // crop. Revit's view collector keeps only elements that are visible in that view.
            _tests.Add(e => e.OwnerViewId == viewId || model && e.OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View));
        }

        public FilteredElementCollector OfClass(Type type) => With(type.IsInstanceOfType);
        /// <summary>
        /// Element types are built with a null category here, so this test never passes a type. In
        /// Revit, OfCategory returns both the types and the instances of the category unless the
        /// collector also excludes types.
        /// </summary>
        public FilteredElementCollector OfCategory(BuiltInCategory c) => With(e => e.Cat == c);
        public FilteredElementCollector WhereElementIsNotElementType() => With(e => !(e is ElementType));
        public FilteredElementCollector WherePasses(ElementFilter filter) => With(filter.PassesFilter);
        public IList<Element> ToElements() => this.ToList();

        public IEnumerator<Element> GetEnumerator() => _doc.Elements.Where(e => _tests.All(t => t(e))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private FilteredElementCollector With(Func<Element, bool> test)
        {
            _tests.Add(test);
            return this;
        }
    }

    public static class JoinGeometryUtils
    {
        public static bool AreElementsJoined(Document doc, Element a, Element b) => Find(doc, a, b) >= 0;

        /// <summary>The first element becomes the cutting one.</summary>
        public static void JoinGeometry(Document doc, Element a, Element b)
        {
            if (a.Id == b.Id || AreElementsJoined(doc, a, b)) throw new ArgumentException("The elements cannot be joined.");
            doc.Joins.Add((a.Id, b.Id));
        }

        public static bool IsCuttingElementInJoin(Document doc, Element a, Element b) => doc.Joins[Joined(doc, a, b)].Cutter == a.Id;

        public static void SwitchJoinOrder(Document doc, Element a, Element b)
        {
            int i = Joined(doc, a, b);
            doc.Joins[i] = (doc.Joins[i].Cut, doc.Joins[i].Cutter);
        }

        private static int Find(Document doc, Element a, Element b) =>
            doc.Joins.FindIndex(j => j.Cutter == a.Id && j.Cut == b.Id || j.Cutter == b.Id && j.Cut == a.Id);

        private static int Joined(Document doc, Element a, Element b) =>
            Find(doc, a, b) is int i && i >= 0 ? i : throw new ArgumentException("The elements are not joined.");
    }

    /// <summary>The code asks only about Started; the other three are what the stand-in reports.</summary>
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public enum FailureSeverity { Warning }

    public enum FailureProcessingResult { Continue }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;
        internal FailureMessageAccessor(FailureSeverity severity) { _severity = severity; }
        public FailureSeverity GetSeverity() => _severity;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;
        internal FailuresAccessor(List<FailureMessageAccessor> messages) { _messages = messages; }
        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
        public void DeleteWarning(FailureMessageAccessor m) => _messages.Remove(m);
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal bool ClearAfterRollback { get; private set; }
        internal bool ForcedModal { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor p) { Preprocessor = p; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool v) { ClearAfterRollback = v; return this; }
        public FailureHandlingOptions SetForcedModalHandling(bool v) { ForcedModal = v; return this; }
    }

    /// <summary>Keeps a status. Commit hands the failures posted meanwhile (the stand-in posts none) to the preprocessor.</summary>
    public class Transaction : IDisposable
    {
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions _options = new FailureHandlingOptions();

        /// <summary>
        /// The document and the name are both ignored, and nothing stops two transactions from
        /// being open at once. Revit keeps the name for the undo list and allows only one open
        /// transaction per document.
        /// </summary>
        public Transaction(Document doc, string name) { }

        public TransactionStatus Start() => Move(TransactionStatus.Uninitialized, TransactionStatus.Started);
        public TransactionStatus GetStatus() => _status;
        public FailureHandlingOptions GetFailureHandlingOptions() => _options;
        public void SetFailureHandlingOptions(FailureHandlingOptions o) => _options = o;
        public TransactionStatus RollBack() => Move(TransactionStatus.Started, TransactionStatus.RolledBack);

        public TransactionStatus Commit()
        {
            _options.Preprocessor?.PreprocessFailures(new FailuresAccessor(new List<FailureMessageAccessor>()));
            return Move(TransactionStatus.Started, TransactionStatus.Committed);
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }

        private TransactionStatus Move(TransactionStatus from, TransactionStatus to)
        {
            if (_status != from) throw new InvalidOperationException("The transaction is not in the " + from + " state.");
            return _status = to;
        }
    }

    public class TransactionGroup : IDisposable
    {
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document doc, string name) { }

        public TransactionStatus Start() => Move(TransactionStatus.Uninitialized, TransactionStatus.Started);
        public TransactionStatus GetStatus() => _status;
        public TransactionStatus Assimilate() => Move(TransactionStatus.Started, TransactionStatus.Committed);
        public TransactionStatus RollBack() => Move(TransactionStatus.Started, TransactionStatus.RolledBack);

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }

        private TransactionStatus Move(TransactionStatus from, TransactionStatus to)
        {
            if (_status != from) throw new InvalidOperationException("The transaction group is not in the " + from + " state.");
            return _status = to;
        }
    }

    /// <summary>Dot is the stand-in's default; the code only asks about Comma.</summary>
    public enum DecimalSymbol { Dot, Comma }

    public class Units
    {
        public DecimalSymbol DecimalSymbol { get; internal set; }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId() : this("") { }
        internal ForgeTypeId(string typeId) { TypeId = typeId; }
        internal string TypeId { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("unit:meters");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("unit:squareMeters");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("unit:cubicMeters");
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Area { get; } = new ForgeTypeId("spec:area");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("spec:length");

        public static class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("spec:text");
        }
    }

    /// <summary>Internal units are feet, square feet and cubic feet.</summary>
    public static class UnitUtils
    {
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unit) => value * Factor(unit);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unit) => value / Factor(unit);

        /// <summary>
        /// Only meters, square meters and cubic meters convert; any other unit throws. Revit
        /// converts every unit it defines, and for the three handled here the factors match Revit's
        /// foot-based internal units.
        /// </summary>
        private static double Factor(ForgeTypeId unit) =>
            unit.TypeId == UnitTypeId.Meters.TypeId ? 0.3048
            : unit.TypeId == UnitTypeId.SquareMeters.TypeId ? 0.3048 * 0.3048
            : unit.TypeId == UnitTypeId.CubicMeters.TypeId ? 0.3048 * 0.3048 * 0.3048
            : throw new ArgumentException("Unknown unit.");
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public abstract class ItemFactoryBase
    {
        internal ItemFactoryBase(DB.Document doc) { Doc = doc; }
        internal DB.Document Doc { get; }

        /// <summary>The dimension keeps its view, line and references; it takes the document's first linear type.</summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            if (references.Items.Count < 2) throw new ArgumentException("A dimension needs at least two references.");
            return new Dimension(Doc, view, line, references);
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(DB.Document doc) : base(doc) { }

        /// <summary>A rectangular opening in the wall between two opposite corners.</summary>
        public Opening NewOpening(Wall wall, XYZ corner1, XYZ corner2) => new Opening(Doc, wall, corner1, corner2);
    }
}
