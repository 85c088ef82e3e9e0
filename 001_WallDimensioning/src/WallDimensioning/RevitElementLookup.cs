using System;
using Autodesk.Revit.DB;
using TelbeMex.Core.Yerellestirme;

namespace WallDimensioning;

public static class RevitElementLookup
{
    /// <summary>
    /// Reuses a material by exact name; if creation throws, InvalidElementId is returned and
    /// callers must check for it.
    /// </summary>
    public static ElementId FindOrCreateMaterial(Document document, string markerName)
    {
        foreach (Material item in ElementHelpers.GetElementsOfType<Material>(document))
        {
            if (ElementHelpers.GetName((Element)item) == markerName)
            {
                return ((Element)item).Id;
            }
        }

        try
        {
            return Material.Create(document, markerName);
        }
        catch
        {
            return ElementId.InvalidElementId;
        }
    }
    private static double GetWallWidthCmOrNaN(WallType type)
    {
        try
        {
            // Only basic walls give a width; curtain and stacked kinds give NaN.
            if (((WallType)type).Kind != WallKind.Basic)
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

    private static double GetFloorWidthCmOrNaN(FloorType type)
    {
        try
        {
            CompoundStructure structure = ((HostObjAttributes)type).GetCompoundStructure();
            if ((object)structure == null)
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

    private static string FormatWidth(double value)
    {
        return value.ToString("0.##", (IFormatProvider)Dil.Bicim());
    }

    public static DimensionType FindOrCreateDimensionType(Document document, string name)
    {
        DimensionType dimensionType = null;
        foreach (DimensionType item in ElementHelpers.GetElementsOfType<DimensionType>(document))
        {
            try
            {
                // Non-linear styles, and styles whose kind cannot be read, are skipped.
                if (item.StyleType != DimensionStyleType.Linear)
                {
                    continue;
                }
            }
            catch
            {
                continue;
            }

            if (ElementHelpers.GetName((Element)item) == name)
            {
                return item;
            }

            // The first linear style seen is kept as the template to duplicate when no style has
            // the name.
            if (dimensionType == null)
            {
                dimensionType = item;
            }
        }

        if (dimensionType == null)
        {
            // Throws when the model has no linear dimension style at all, since there is nothing
            // to copy.
            throw new InvalidOperationException(Dil.S("Hata_OlcuTipiYok"));
        }

        return (DimensionType)(object)((ElementType)dimensionType).Duplicate(name);
    }

    public static bool StartsWithIgnoreCase(string value, string prefix)
    {
        if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(prefix))
        {
            return false;
        }

        // Both sides are upper-cased invariantly, so matching does not depend on the current
        // culture; empty value or prefix always gives false.
        return value.ToUpperInvariant().StartsWith(prefix.ToUpperInvariant(), StringComparison.Ordinal);
    }
}
