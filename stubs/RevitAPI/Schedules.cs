// Stand-in for the Revit API (schedules, sheets, parameter bindings), not Revit: schedule definitions keep the
// fields, sort groups, filters and flags they are given; the schedulable fields are the parameter definitions
// bound in the document. Written from TelbeMex's calls.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Definition : APIObject
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class BindingMap : APIObject
    {
        internal List<Definition> Definitions { get; } = new List<Definition>();
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(Definitions.ToList());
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
        public FormatOptions GetFormatOptions() => _format;
        public void SetFormatOptions(FormatOptions options) => _format = options;
    }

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
        public void RemoveField(ScheduleFieldId id) => _fields.RemoveAll(f => f.FieldId == id);
        public void AddSortGroupField(ScheduleSortGroupField field) => SortGroups.Add(field);
        public void ClearSortGroupFields() => SortGroups.Clear();
        public void AddFilter(ScheduleFilter filter) => Filters.Add(filter);
        public void ClearFilters() => Filters.Clear();
    }
}
