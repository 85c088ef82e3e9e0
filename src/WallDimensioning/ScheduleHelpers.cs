/*
 * Creates or rebuilds a named Revit schedule from a fixed column table and places it on sheets.
 * EnsureSchedule finds the schedule by name or creates a multi-category one. It then clears and
 * re-adds the fields listed in ColumnDefinitions, applies square-metre formatting to the area
 * columns, and sets grouping, a filter and grand totals. Most Revit setter calls sit in their own
 * try blocks, so a property the API refuses is skipped and the rest of the setup still runs.
 * PlaceScheduleOnSheet and GetSheetsForSchedule link the schedule to sheets through
 * ScheduleSheetInstance elements.
 */
using System.Linq;
using Autodesk.Revit.DB;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning;

/// <summary>
/// Revit imalat listesi (ViewSchedule) aracı için iş mantığı.
/// </summary>
public static class ScheduleHelpers
{
    /// <summary>
    /// Rounding step for area columns: two decimal places of square metres.
    /// </summary>
    public const double Accuracy = 0.01;
    public const string PozFieldName = "SVT_POZ";
    public const string MahalFieldName = "SVT_MAHAL";

    // (parametre_adi, kolon_basligi, alan_mi, kolon_genisligi_mm)
    public static readonly (string ParametreAdi, string ColumnHeading, bool Alan, double GenisMm)[] ColumnDefinitions =
    {
        ("SVT_POZ",        Dil.S("Schedule_PozNo"),       false, 32),
        ("SVT_POZ_ADI",    Dil.S("Schedule_ImalatinCinsi"), false, 62),
        ("SVT_MAHAL",      Dil.S("Csv_Mahal"),              false, 40),
        ("SVT_NET_ALAN",   Dil.S("Schedule_NetAlan"),       true,  24),
        ("SVT_SOVE_ALAN",  Dil.S("Schedule_SoveAlan"),      true,  22),
        ("SVT_SIVA_ALANI", Dil.S("Schedule_SivaAlani"),     true,  28),
    };

    /// <summary>
    /// Matches the schedulable field by display name; fields whose name lookup throws are skipped,
    /// and null means the parameter is not schedulable here.
    /// </summary>
    private static SchedulableField? SchedulableAlanBul(ViewSchedule vs, Document doc, string paramAd)
    {
        foreach (var sf in vs.Definition.GetSchedulableFields())
        {
            try { if (sf.GetName(doc) == paramAd) return sf; }
            catch { }
        }
        return null;
    }

    /// <summary>
    /// Returns false only if the format options cannot be read, or if UseDefault, Accuracy or
    /// SetFormatOptions fails; the unit, symbol and trailing-zero setters may fail silently.
    /// </summary>
    private static bool AlanBicimiAta(ScheduleField sf)
    {
        FormatOptions fo;
        try { fo = sf.GetFormatOptions(); }
        catch { return false; }

        try
        {
            // UseDefault must be false, otherwise the project unit settings override the options
            // set below.
            fo.UseDefault = false;
            try { fo.SetUnitTypeId(UnitTypeId.SquareMeters); } catch { }
            fo.Accuracy = Accuracy;
            // An empty ForgeTypeId leaves the values without a unit symbol.
            try { fo.SetSymbolTypeId(new ForgeTypeId()); } catch { }
            try { fo.SuppressTrailingZeros = false; } catch { }
            sf.SetFormatOptions(fo);
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// Returns the first non-template schedule with an exact name match; views whose checks throw
    /// are skipped.
    /// </summary>
    public static ViewSchedule? FindScheduleByName(Document doc, string listeAdi)
    {
        foreach (var vs in ElementHelpers.GetElementsOfType<ViewSchedule>(doc))
        {
            try
            {
                if (vs.IsTemplate) continue;
                if (ElementHelpers.GetName(vs) != listeAdi) continue;
                return vs;
            }
            catch { }
        }
        return null;
    }

    /// <summary>
    /// Tries baseName, then "baseName 2" up to "baseName 50", stopping at the first name Revit
    /// accepts; if all are refused, the view keeps its default name.
    /// </summary>
    private static void IsimSabitle(View v, string baseName)
    {
        for (int i = 0; i < 50; i++)
        {
            string candidate = i == 0 ? baseName : $"{baseName} {i + 1}";
            try { v.Name = candidate; break; }
            catch { continue; }
        }
    }

    /// <summary>
    /// Only legend and drafting views carrying the name are deleted; the result is whatever
    /// ElementHelpers.DeleteElements returns.
    /// </summary>
    public static int DeleteViewsNamed(Document doc, string listeAdi)
    {
        var silinecekId = new List<ElementId>();
        foreach (var v in ElementHelpers.GetElementsOfType<View>(doc))
        {
            try
            {
                if (v.IsTemplate) continue;
                if (ElementHelpers.GetName(v) != listeAdi) continue;
                if (v.ViewType == ViewType.Legend || v.ViewType == ViewType.DraftingView)
                    silinecekId.Add(v.Id);
            }
            catch { }
        }
        return ElementHelpers.DeleteElements(doc, silinecekId);
    }

    public static (ViewSchedule vs, bool yeni) EnsureSchedule(Document doc, string listeAdi)
    {
        var mevcutVs = FindScheduleByName(doc, listeAdi);
        bool yeni = false;
        ViewSchedule vs;

        if (mevcutVs == null)
        {
            // InvalidElementId as the category creates a multi-category schedule.
            vs = ViewSchedule.CreateSchedule(doc, ElementId.InvalidElementId);
            IsimSabitle(vs, listeAdi);
            yeni = true;
        }
        else
        {
            vs = mevcutVs;
        }

        ScheduleDefinition def = vs.Definition;

        try
        {
            // The field order is copied into a new list before removal, so the loop does not run
            // over ids while they are being removed.
            foreach (var fid in new List<ScheduleFieldId>(def.GetFieldOrder()))
                def.RemoveField(fid);
        }
        catch { }

        var sfMap = new Dictionary<string, ScheduleField>();
        foreach (var (paramAdi, baslik, alanMi, genisMm) in ColumnDefinitions)
        {
            SchedulableField? entry = SchedulableAlanBul(vs, doc, paramAdi);
            // Columns whose parameter is not schedulable in this document are left out, and they
            // are also absent from sfMap, so later sort and filter steps skip them.
            if (entry == null) continue;
            ScheduleField sf = def.AddField(entry);
            try { sf.ColumnHeading = baslik; } catch { }
            // Converts millimetres to feet, Revit's internal length unit: e.g. 32 mm / 304.8 ≈
            // 0.105 ft.
            try { sf.GridColumnWidth = genisMm / 304.8; } catch { }
            if (alanMi)
            {
                // Totals display lets area columns add up in group footers and in the grand total.
                try { sf.DisplayType = ScheduleFieldDisplayType.Totals; } catch { }
                AlanBicimiAta(sf);
            }
            sfMap[paramAdi] = sf;
        }

        // Sorting is cleared first so that repeated calls do not stack duplicate sort groups.
        try { def.ClearSortGroupFields(); } catch { }

        // Poz is the first grouping level, with a header and a footer per group; Mahal, added
        // next, only sorts within each Poz group.
        if (sfMap.TryGetValue(PozFieldName, out ScheduleField? pozSf))
        {
            var pozSort = new ScheduleSortGroupField(pozSf.FieldId)
            {
                ShowHeader = true,
                ShowFooter = true,
                ShowBlankLine = false,
            };
            def.AddSortGroupField(pozSort);
        }

        if (sfMap.TryGetValue(MahalFieldName, out ScheduleField? mahalSf))
        {
            var mahalSort = new ScheduleSortGroupField(mahalSf.FieldId)
            {
                ShowBlankLine = false,
                ShowHeader = false,
                ShowFooter = false,
            };
            def.AddSortGroupField(mahalSort);
        }

        try { def.ClearFilters(); } catch { }
        // The HasValue filter drops rows with an empty SVT_POZ.
        if (sfMap.TryGetValue(PozFieldName, out ScheduleField? pozFSf))
        {
            try
            {
                var pozFilter = new ScheduleFilter(
                    pozFSf.FieldId,
                    ScheduleFilterType.HasValue
                );
                def.AddFilter(pozFilter);
            }
            catch { }
        }

        // These settings share one try, so if one setter throws, the ones after it are skipped.
        try
        {
            def.IsItemized = true;
            def.ShowGrandTotal = true;
            def.ShowGrandTotalTitle = true;
            def.ShowGrandTotalCount = false;
            def.ShowHeaders = true;
        }
        catch { }

        try { def.GrandTotalTitle = Dil.S("Schedule_GenelToplam"); }
        catch { }

        return (vs, yeni);
    }

    /// <summary>
    /// Null means the document's unit settings could not be read, which is different from false (a
    /// period separator).
    /// </summary>
    public static bool? IsDecimalSymbolComma(Document doc)
    {
        try
        {
            return doc.GetUnits().DecimalSymbol == DecimalSymbol.Comma;
        }
        catch { return null; }
    }

    /// <summary>
    /// If the schedule is already on this sheet, that instance is returned with false and nothing
    /// new is placed.
    /// </summary>
    public static (ScheduleSheetInstance sheetInst, bool yeni) PlaceScheduleOnSheet(
        Document doc, ViewSchedule vs, ViewSheet vsheet,
        double xMm = 180, double yMm = 260)
    {
        foreach (ScheduleSheetInstance sinst in new FilteredElementCollector(doc, vsheet.Id)
                     .OfClass(typeof(ScheduleSheetInstance))
                     .WhereElementIsNotElementType()
                     .Cast<ScheduleSheetInstance>())
        {
            if (sinst.ScheduleId == vs.Id)
                return (sinst, false);
        }

        // Default position 180 mm, 260 mm, converted to feet on the sheet.
        XYZ pos = new XYZ(xMm / 304.8, yMm / 304.8, 0);
        return (ScheduleSheetInstance.Create(doc, vsheet.Id, vs.Id, pos), true);
    }

    public static List<ViewSheet> GetSheetsForSchedule(Document doc, ViewSchedule vs)
    {
        var sonuc = new List<ViewSheet>();
        foreach (ScheduleSheetInstance sinst in new FilteredElementCollector(doc)
                     .OfClass(typeof(ScheduleSheetInstance))
                     .WhereElementIsNotElementType()
                     .Cast<ScheduleSheetInstance>())
        {
            if (sinst.ScheduleId != vs.Id) continue;
            // Instances owned by views that are not sheets are ignored.
            var owner = doc.GetElement(sinst.OwnerViewId);
            if (owner is ViewSheet sheet)
                sonuc.Add(sheet);
        }
        return sonuc;
    }
}
