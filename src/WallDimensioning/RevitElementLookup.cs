/*
 * Finds or creates Revit materials, plaster wall and floor types, and linear dimension types by
 * name, and returns an existing match before making anything new. Wall and floor types share
 * FindOrCreateType. It reads an existing type's thickness through a width function for that kind
 * and lets PlasterHelpers.DecideAction choose between using, rejecting, updating or creating the
 * type. A type that is created or updated ends with a single finish layer of the requested
 * thickness, whose material comes from FindOrCreateMaterial. The width readers return NaN whenever
 * a thickness cannot be read, so the decision receives an unknown current value instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Estimating;
using TelbeMex.Core.Config;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning;

public static class RevitElementLookup
{
    /// <summary>
    /// Returns the first material whose name matches exactly. Otherwise it creates one, and any
    /// failure to create gives InvalidElementId instead of an exception, so the caller can receive
    /// an invalid id.
    /// </summary>
    public static ElementId FindOrCreateMaterial(Document document, string materialName)
    {
        foreach (Material item in ElementHelpers.GetElementsOfType<Material>(document))
        {
            if (ElementHelpers.GetName(item) == materialName)
            {
                return item.Id;
            }
        }

        try
        {
            return Material.Create(document, materialName);
        }
        catch
        {
            return ElementId.InvalidElementId;
        }
    }
    /// <summary>
    /// Only basic walls have their width read here. Other wall kinds, and any exception, give NaN,
    /// which DecideAction then receives as the current thickness.
    /// </summary>
    private static double GetWallWidthCmOrNaN(WallType type)
    {
        try
        {
            if (type.Kind != WallKind.Basic)
            {
                return double.NaN;
            }

            return UnitConverter.ToCentimeters(type.Width);
        }
        catch
        {
            return double.NaN;
        }
    }

    /// <summary>
    /// A floor's thickness is the total width of its compound structure. A type with no structure,
    /// or any exception, gives NaN.
    /// </summary>
    private static double GetFloorWidthCmOrNaN(FloorType type)
    {
        try
        {
            CompoundStructure structure = type.GetCompoundStructure();
            if (structure == null)
            {
                return double.NaN;
            }

            return UnitConverter.ToCentimeters(structure.GetWidth());
        }
        catch
        {
            return double.NaN;
        }
    }

    /// <summary>
    /// Formats with up to two decimals, using the separator of the culture from Dil.Bicim, so 2.0
    /// gives "2" and 2.5 gives "2.5" or "2,5".
    /// </summary>
    private static string FormatWidth(double value)
    {
        return value.ToString("0.##", Dil.Bicim());
    }

    /// <summary>
    /// Adı ve kalınlığıyla sıva duvar tipi: yoksa ilk temel duvar tipinden çoğaltılır (Uret), kalınlığı
    /// tutuyorsa kullanılır (Kullan), ön ekli bir sıva tipiyse yeni kalınlığa geçirilir (Guncelle),
    /// kullanıcının tipiyse dokunulmaz ve iş durur (Reddet).
    /// </summary>
    public static WallType FindOrCreateWallType(Document document, string name, double thicknessCm, string materialName, string prefix, IList<string> notes)
    {
        return FindOrCreateType<WallType>(document, name, thicknessCm, materialName, prefix, notes, GetWallWidthCmOrNaN, () =>
            ElementHelpers.GetElementsOfType<WallType>(document).FirstOrDefault(t => t.Kind == WallKind.Basic)
            ?? throw new InvalidOperationException(Dil.S("Hata_TemelDuvarTipiYok")));
    }

    /// <summary>
    /// Adı ve kalınlığıyla sıva döşeme tipi (tavan ve kiriş altı sıvası), duvar tipiyle aynı kararlarla;
    /// yeni tip ilk döşeme tipinden çoğaltılır.
    /// </summary>
    public static FloorType FindOrCreateFloorType(Document document, string name, double thicknessCm, string materialName, string prefix, IList<string> notes)
    {
        // Exceptions other than InvalidOperationException are wrapped in one that names the type
        // and carries the original message. InvalidOperationException from a rejection or a
        // missing template passes through unchanged.
        try
        {
            return FindOrCreateType<FloorType>(document, name, thicknessCm, materialName, prefix, notes, GetFloorWidthCmOrNaN, () =>
                ElementHelpers.GetElementsOfType<FloorType>(document).FirstOrDefault()
                ?? throw new InvalidOperationException(Dil.S("Hata_DosemeTipiYok")));
        }
        catch (Exception ex) when (!(ex is InvalidOperationException))
        {
            throw new InvalidOperationException(Dil.F("Hata_SivaDosemeTipiKurulamadi", name, ex.Message), ex);
        }
    }

    private static T FindOrCreateType<T>(Document document, string name, double thicknessCm, string materialName, string prefix, IList<string> notes, Func<T, double> widthCm, Func<T> template) where T : HostObjAttributes
    {
        // Looks the type up by exact name. When none exists, current stays NaN and DecideAction is
        // told the type is absent.
        T type = ElementHelpers.GetElementsOfType<T>(document).FirstOrDefault(t => ElementHelpers.GetName(t) == name);
        double current = type == null ? double.NaN : widthCm(type);
        // The template delegate is only invoked in the default branch, so a project with no base
        // type fails only when a new type must actually be made.
        switch (PlasterHelpers.DecideAction(type != null, current, thicknessCm, name, prefix))
        {
            case TipKarari.Kullan:
                return type;
            case TipKarari.Reddet:
                throw new InvalidOperationException(Dil.F("Tip_KullaniciTipiCakismasi", name, FormatWidth(current), FormatWidth(thicknessCm)));
            case TipKarari.Guncelle:
                // A name that carries the old thickness ("_2cm") names another type for the new one,
                // so plaster made earlier with this type keeps its thickness; any other name is
                // updated in place.
                string renamed = PlasterHelpers.StripThicknessSuffix(name, current, thicknessCm);
                notes?.Add(Dil.F("Tip_KalinlikGuncellendi", name, FormatWidth(current), FormatWidth(thicknessCm), renamed ?? name));
                if (renamed != null)
                {
                    // Recursing on the renamed name repeats the whole decision for it: an existing
                    // type with that name is reused, rejected or updated by the same rules, and
                    // notes can get one entry per update step.
                    return FindOrCreateType(document, renamed, thicknessCm, materialName, prefix, notes, widthCm, template);
                }
                // Leaving the switch here updates the existing type in place with the new layer
                // below.
                break;
            default:
                // Duplicating the template under the requested name gives a new type, which then
                // gets its layer set like an updated one.
                type = (T)template().Duplicate(name);
                break;
        }
        // The whole structure is replaced by one Finish1 layer, with thicknessCm converted to
        // internal units. An invalid material id from FindOrCreateMaterial is passed through as
        // is.
        type.SetCompoundStructure(CompoundStructure.CreateSingleLayerCompoundStructure(MaterialFunctionAssignment.Finish1, UnitConverter.FromCentimeters(thicknessCm), FindOrCreateMaterial(document, materialName)));
        return type;
    }

    /// <summary>
    /// Skips dimension types that are not linear and those whose style cannot be read. Returns the
    /// first linear type with the exact name; otherwise it duplicates the first linear type seen
    /// under the new name. It throws only when no linear type exists.
    /// </summary>
    public static DimensionType FindOrCreateDimensionType(Document document, string name)
    {
        DimensionType dimensionType = null;
        foreach (DimensionType item in ElementHelpers.GetElementsOfType<DimensionType>(document))
        {
            try
            {
                if (item.StyleType != DimensionStyleType.Linear)
                {
                    continue;
                }
            }
            catch
            {
                continue;
            }

            if (ElementHelpers.GetName(item) == name)
            {
                return item;
            }

            if (dimensionType == null)
            {
                dimensionType = item;
            }
        }

        if (dimensionType == null)
        {
            throw new InvalidOperationException(Dil.S("Hata_OlcuTipiYok"));
        }

        return (DimensionType)dimensionType.Duplicate(name);
    }

    /// <summary>
    /// Uppercases both strings with the invariant culture before an ordinal prefix test. A null or
    /// empty value or prefix always gives false.
    /// </summary>
    public static bool StartsWithIgnoreCase(string value, string prefix)
    {
        if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(prefix))
        {
            return false;
        }

        return value.ToUpperInvariant().StartsWith(prefix.ToUpperInvariant(), StringComparison.Ordinal);
    }
}
