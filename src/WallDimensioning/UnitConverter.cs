/*
 * Thin wrappers over UnitUtils that convert between Revit's internal units (feet, square feet,
 * cubic feet) and metres, square metres, cubic metres and centimetres.
 */
using Autodesk.Revit.DB;

namespace WallDimensioning;

/// <summary>
/// Revit iç birimleri ile metrik birimler arasında dönüşüm (<c>UnitTypeId</c>).
/// </summary>
public static class UnitConverter
{
    public static double ToMeters(double ft) => UnitUtils.ConvertFromInternalUnits(ft, UnitTypeId.Meters);

    public static double ToSquareMeters(double ft2) => UnitUtils.ConvertFromInternalUnits(ft2, UnitTypeId.SquareMeters);

    public static double ToCubicMeters(double ft3) => UnitUtils.ConvertFromInternalUnits(ft3, UnitTypeId.CubicMeters);

    /// <summary>
    /// Goes through metres, then multiplies by 100: 1 ft gives 0.3048 m, which is 30.48 cm.
    /// </summary>
    public static double ToCentimeters(double ft) => UnitUtils.ConvertFromInternalUnits(ft, UnitTypeId.Meters) * 100.0;

    /// <summary>
    /// The reverse path: 2 cm becomes 0.02 m, which is about 0.0656 ft.
    /// </summary>
    public static double FromCentimeters(double santim) => UnitUtils.ConvertToInternalUnits(santim / 100.0, UnitTypeId.Meters);

    public static double FromMeters(double metre) => UnitUtils.ConvertToInternalUnits(metre, UnitTypeId.Meters);

    public static double FromSquareMeters(double m2) => UnitUtils.ConvertToInternalUnits(m2, UnitTypeId.SquareMeters);
}
