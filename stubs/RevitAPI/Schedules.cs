// Stand-in for the Revit API (schedules, sheets, shared parameters and their bindings), not Revit: schedule definitions
// keep the fields, sort groups, filters and flags they are given; the schedulable fields are the parameter definitions
// bound in the document; an element of a bound category gets the bound instance parameter, empty, when it is first
// looked up. Written from TelbeMex's calls.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Shared parameter definitions are created in named groups of a definition file, bound to
    /// category sets in the document's binding map, and offered by every schedule definition of
    /// that document as schedulable fields, one per bound definition in binding order. A schedule
    /// definition numbers added fields from zero and never reuses a removed number. Unlike Revit,
    /// the schedulable fields here are only these bound definitions, with no built-in parameters,
    /// and they do not depend on the schedule's category.
    /// </summary>
    public abstract class Definition : APIObject
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId spec) : base(name) { Spec = spec; }
        internal ForgeTypeId Spec { get; }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId spec) { Name = name; Spec = spec; }
        internal string Name { get; }
        internal ForgeTypeId Spec { get; }
    }

    public class Definitions : APIObject
    {
        private readonly List<ExternalDefinition> _items = new List<ExternalDefinition>();
        public Definition get_Item(string name) => _items.FirstOrDefault(d => d.Name == name);

        public Definition Create(ExternalDefinitionCreationOptions o)
        {
            if (get_Item(o.Name) != null) throw new System.ArgumentException("The name is already in use.");
            _items.Add(new ExternalDefinition(o.Name, o.Spec));
            return _items.Last();
        }
    }

    public class DefinitionGroup : APIObject
    {
        internal DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class DefinitionGroups : APIObject
    {
        private readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();
        public DefinitionGroup get_Item(string name) => _items.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null) throw new System.ArgumentException("The name is already in use.");
            _items.Add(new DefinitionGroup(name));
            return _items.Last();
        }
    }

    public class DefinitionFile : APIObject
    {
        private static readonly Dictionary<string, DefinitionFile> Files = new Dictionary<string, DefinitionFile>();
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
        /// <summary>
        /// Revit reads and writes a shared parameter text file at the path; this stub keeps one
        /// in-memory file per path string, so nothing reaches disk and the same path gives the same
        /// groups again.
        /// </summary>
        internal static DefinitionFile Of(string path) => Files.TryGetValue(path, out var f) ? f : Files[path] = new DefinitionFile();
    }

    public class CategorySet : APIObject
    {
        internal List<ElementId> Ids { get; } = new List<ElementId>();

        public bool Insert(Category c)
        {
            if (Ids.Contains(c.Id)) return false;
            Ids.Add(c.Id);
            return true;
        }
    }

    public abstract class Binding : APIObject { }

    public abstract class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories) { Categories = categories; }
        internal CategorySet Categories { get; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>A definition's name is its key: Insert refuses a bound name, ReInsert replaces its binding.</summary>
    public class BindingMap : APIObject
    {
        private readonly Dictionary<string, Binding> _bindings = new Dictionary<string, Binding>();
        internal List<Definition> Definitions { get; } = new List<Definition>();
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(Definitions.ToList());

        public bool Insert(Definition d, Binding b)
        {
            if (_bindings.ContainsKey(d.Name)) return false;
            Definitions.Add(d);
            _bindings[d.Name] = b;
            return true;
        }

        public bool ReInsert(Definition d, Binding b)
        {
            if (!_bindings.ContainsKey(d.Name)) return false;
            Definitions[Definitions.FindIndex(x => x.Name == d.Name)] = d;
            _bindings[d.Name] = b;
            return true;
        }

        /// <summary>The element's (empty) instance parameter when the name is bound to its category, else null.</summary>
        internal Parameter Instance(Element e, string name)
        {
            if (!(_bindings.TryGetValue(name, out var b) && b is InstanceBinding ib && e.Category != null && ib.Categories.Ids.Contains(e.Category.Id))) return null;
            var d = (ExternalDefinition)Definitions.First(x => x.Name == name);
            return e.Named[name] = new Parameter(d.Spec.TypeId == SpecTypeId.String.Text.TypeId ? typeof(string) : typeof(double));
        }
    }

    public class DefinitionBindingMapIterator : APIObject
    {
        private readonly List<Definition> _items;
        private int _at = -1;
        internal DefinitionBindingMapIterator(List<Definition> items) { _items = items; }
        public Definition Key => _items[_at];
        public bool MoveNext() => ++_at < _items.Count;
        public void Reset() => _at = -1;
    }

    public class ViewSheet : View
    {
        internal ViewSheet(Document doc, string name) : base(doc, name, ViewType.DrawingSheet) { }
        public string SheetNumber { get; private set; }

        /// <summary>test-only: a sheet with the number and name.</summary>
        public static ViewSheet Create(Document doc, string number, string name) => new ViewSheet(doc, name) { SheetNumber = number };
    }

    public class ViewSchedule : View
    {
        private ViewSchedule(Document doc, string name, ElementId categoryId) : base(doc, name, ViewType.Schedule)
        {
            Definition = new ScheduleDefinition(doc, categoryId);
        }

        public ScheduleDefinition Definition { get; }

        /// <summary>An invalid category id makes a multi-category schedule; the name is made unique.</summary>
        public static ViewSchedule CreateSchedule(Document doc, ElementId categoryId)
        {
            int n = 1;
            while (doc.Elements.OfType<ViewSchedule>().Any(v => v.Name == "Schedule " + n)) n++;
            return new ViewSchedule(doc, "Schedule " + n, categoryId);
        }
    }

    public class ScheduleSheetInstance : Element
    {
        private ScheduleSheetInstance(Document doc, ElementId sheetId, ElementId scheduleId, XYZ origin) : base(doc, null, "")
        {
            OwnerViewId = sheetId;
            ScheduleId = scheduleId;
            Origin = origin;
        }

        public ElementId ScheduleId { get; }
        internal XYZ Origin { get; }

        public static ScheduleSheetInstance Create(Document doc, ElementId viewSheetId, ElementId scheduleId, XYZ origin) =>
            new ScheduleSheetInstance(doc, viewSheetId, scheduleId, origin);
    }

    public class SchedulableField
    {
        private readonly string _name;
        internal SchedulableField(string name) { _name = name; }
        /// <summary>
        /// The document argument is ignored; the name given at creation is returned.
        /// </summary>
        public string GetName(Document doc) => _name;
    }

    public class ScheduleFieldId
    {
        internal ScheduleFieldId(int value) { Value = value; }
        internal int Value { get; }
    }

    /// <summary>Standard is the stand-in's default.</summary>
    public enum ScheduleFieldDisplayType { Standard, Totals }

    public class FormatOptions
    {
        internal ForgeTypeId Unit { get; private set; }
        internal ForgeTypeId Symbol { get; private set; }
        public bool UseDefault { get; set; } = true;
        public double Accuracy { get; set; }
        public bool SuppressTrailingZeros { get; set; }
        public void SetUnitTypeId(ForgeTypeId unit) => Unit = unit;
        public void SetSymbolTypeId(ForgeTypeId symbol) => Symbol = symbol;
    }

    public class ScheduleField : APIObject
    {
        private FormatOptions _format = new FormatOptions();
        internal ScheduleField(ScheduleFieldId id, string name) { FieldId = id; Name = name; }

        internal string Name { get; }
        public ScheduleFieldId FieldId { get; }
        public string ColumnHeading { get; set; }
        public double GridColumnWidth { get; set; }
        public ScheduleFieldDisplayType DisplayType { get; set; }
        /// <summary>
        /// The stub hands back the field's own options object, so edits show even without
        /// SetFormatOptions; in Revit the changes take effect only once passed to SetFormatOptions.
        /// </summary>
        public FormatOptions GetFormatOptions() => _format;
        public void SetFormatOptions(FormatOptions options) => _format = options;
    }

    /// <summary>
    /// Revit's filter types also include comparisons such as Equal and HasNoValue; this stub
    /// declares only HasValue.
    /// </summary>
    public enum ScheduleFilterType { HasValue }

    public class ScheduleFilter
    {
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType type) { FieldId = fieldId; Type = type; }
        internal ScheduleFieldId FieldId { get; }
        internal ScheduleFilterType Type { get; }
    }

    public class ScheduleSortGroupField
    {
        public ScheduleSortGroupField(ScheduleFieldId fieldId) { FieldId = fieldId; }
        internal ScheduleFieldId FieldId { get; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowBlankLine { get; set; }
    }

    public class ScheduleDefinition : APIObject
    {
        private readonly Document _doc;
        private readonly List<ScheduleField> _fields = new List<ScheduleField>();
        private int _nextField;

        internal ScheduleDefinition(Document doc, ElementId categoryId) { _doc = doc; CategoryId = categoryId; }

        internal ElementId CategoryId { get; }
        internal List<ScheduleSortGroupField> SortGroups { get; } = new List<ScheduleSortGroupField>();
        internal List<ScheduleFilter> Filters { get; } = new List<ScheduleFilter>();
        public bool IsItemized { get; set; }
        public bool ShowGrandTotal { get; set; }
        public bool ShowGrandTotalTitle { get; set; }
        public bool ShowGrandTotalCount { get; set; }
        public bool ShowHeaders { get; set; }
        public string GrandTotalTitle { get; set; }

        public IList<SchedulableField> GetSchedulableFields() => _doc.ParameterBindings.Definitions.Select(d => new SchedulableField(d.Name)).ToList();

        public ScheduleField AddField(SchedulableField field)
        {
            var f = new ScheduleField(new ScheduleFieldId(_nextField++), field.GetName(_doc));
            _fields.Add(f);
            return f;
        }

        public IList<ScheduleFieldId> GetFieldOrder() => _fields.Select(f => f.FieldId).ToList();
        /// <summary>test-only: reads a field back.</summary>
        public ScheduleField GetField(ScheduleFieldId id) => _fields.First(f => f.FieldId == id);
        public void RemoveField(ScheduleFieldId id) => _fields.RemoveAll(f => f.FieldId == id);
        public void AddSortGroupField(ScheduleSortGroupField field) => SortGroups.Add(field);
        public void ClearSortGroupFields() => SortGroups.Clear();
        public void AddFilter(ScheduleFilter filter) => Filters.Add(filter);
        public void ClearFilters() => Filters.Clear();
    }
}
